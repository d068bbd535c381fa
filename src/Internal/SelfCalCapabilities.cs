/*
 * Describes the self-calibration options of the source. Three support flags are fixed in code, the
 * duration message is chosen by translating a capability string into a localized resource, and the
 * per-step support set is delegated to SelfCalStepsToOmitCapabilities built from the same
 * capability data.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RF.Calibration;
using NationalInstruments.InstrumentFramework.RFSigGen.Resources;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class SelfCalCapabilities : ISelfCalCapabilities
    {
        public SelfCalCapabilities(StaticSourceCapabilities staticSourceCapabilities)
        {
            // These three flags are constants and are not read from the capability data.
            SelfCalRangeSupported = true;
            SelfCalStepsToOmitSupported = false;
            SelfCalRangeStepsToOmitSupported = true;

            var json = staticSourceCapabilities.GetCapabilityValue<string>(JsonParser.CreateQualifiedString("Self Cal Duration Message", "SelfCal Capabilities."));
            // Only "several minutes", "up to 30 minutes" and "up to an hour" are recognized; any
            // other text throws KeyNotFoundException from this indexer during construction.
            SelfCalDurationMessage = _messageForJsonKey[json];

            SelfCalStepsToOmitCapabilities = new SelfCalStepsToOmitCapabilities(staticSourceCapabilities);

            // Both labels come from the localized resource strings, not from the capability data.
            SelfCalRangeMinimumPowerLevelLabel = Strings.MinimumPeakPowerLevel;
            SelfCalRangeMaximumPowerLevelLabel = Strings.MaximumPeakPowerLevel;
        }

        #region Private Properties

        private static readonly IDictionary<string, string> _messageForJsonKey = new Dictionary<string, string>
        {
            ["several minutes"] = Strings.SelfCalDurationSeveralMinutesMessageProperty,
            ["up to 30 minutes"] = Strings.SelfCalDurationUpToThirtyMinutesMessageProperty,
            ["up to an hour"] = Strings.SelfCalDurationUpToAnHourMessageProperty
        };

        #endregion

        #region Public Properties
        public bool SelfCalRangeSupported { get; }

        public bool SelfCalStepsToOmitSupported { get; }

        public bool SelfCalRangeStepsToOmitSupported { get; }

        public string SelfCalDurationMessage { get; }

        public ISelfCalStepsToOmitCapabilities SelfCalStepsToOmitCapabilities { get; }

        public string SelfCalRangeMinimumPowerLevelLabel { get; }

        public string SelfCalRangeMaximumPowerLevelLabel { get; }
        #endregion
    }
}
