/*
 * Reads three Arb waveform capability flags from the static source capabilities, each under the
 * "Arb Capabilities." qualified key, once at construction and exposes them as read-only
 * properties.
 */
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class ArbCapabilities:IArbCapabilities
    {
        /// <summary>
        /// Each flag is read with the generic GetCapabilityValue&lt;bool&gt;, and none of the
        /// properties has a setter, so the values stay fixed after this constructor returns.
        /// </summary>
        public ArbCapabilities(StaticSourceCapabilities staticSourceCapabilities)
        {
            WaveformPaprSupported = staticSourceCapabilities.GetCapabilityValue<bool>(
                JsonParser.CreateQualifiedString("Waveform Papr Supported", "Arb Capabilities."));

            ArbCarrierFrequencySupported = staticSourceCapabilities.GetCapabilityValue<bool>(
                JsonParser.CreateQualifiedString("Arb Carrier Frequency Supported", "Arb Capabilities."));

            AbsoluteDelaySupported = staticSourceCapabilities.GetCapabilityValue<bool>(
                JsonParser.CreateQualifiedString("Absolute Delay Supported", "Arb Capabilities."));
        }

        public bool WaveformPaprSupported { get; }
        public bool ArbCarrierFrequencySupported { get; }
        public bool AbsoluteDelaySupported { get; }
    }
}
