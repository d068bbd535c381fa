/*
 * Reports whether the device supports de-embedding by reading one boolean from the static source
 * capabilities under the "Deembedding Capabilities." qualified key.
 */
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RF.Deembedding;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class DeembeddingCapabilities : IDeembeddingCapabilities
    {
        public DeembeddingCapabilities(StaticSourceCapabilities staticSourceCapabilities)
        {
            // Read once here; the property is get-only, so the answer cannot change for this
            // object.
            DeembeddingSupported = staticSourceCapabilities.GetBooleanCapabilityValue(
                JsonParser.CreateQualifiedString("Deembedding Supported", "Deembedding Capabilities."));
        }

        #region Public Properties

        public bool DeembeddingSupported { get; }

        #endregion
    }
}
