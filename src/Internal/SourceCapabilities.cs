/*
 * Identifies a single source on a device. The source name is derived on each read from the current
 * device name and an empty channel name, so replacing the device name through UpdateSource also
 * changes Source. The remaining members return constant values.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class SourceCapabilities : ISourceCapabilities
    {
        private readonly string _channelName;

        public SourceCapabilities(string deviceName)
        {
            DeviceName = deviceName;
            _channelName = ""; // All sources on the NI-RFSG are now vector signal generators, and do not have a channel name.
        }

        #region Public Properties

        public string DeviceName { get; private set; }

        /// <summary>
        /// Computed on every read, so it always reflects the latest DeviceName set by the
        /// constructor or UpdateSource.
        /// </summary>
        public string Source => StringExtensions.GetSourceNameForDeviceNameAndChannelName(DeviceName, _channelName);

        /// <summary>
        /// Returns a one-element sequence holding an empty string, not an empty sequence.
        /// </summary>
        public IEnumerable<string> SupportedFunctions => new string[] { string.Empty };

        public uint SlotNumber => uint.MaxValue;

        public bool IsSourceInUse => false;

        public IEnumerable<IKeyedEnumValueInformation> SupportedUIInformation => Enumerable.Empty<IKeyedEnumValueInformation>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Only the device name is taken from the given source string; the channel name stays
        /// empty.
        /// </summary>
        public void UpdateSource(string source)
        {
            DeviceName = StringExtensions.GetDeviceNameFromChannelSource(source);
        }
        #endregion
    }
}
