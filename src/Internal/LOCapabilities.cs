/*
 * Collects the local-oscillator capabilities of a source. The constructor first builds one
 * qualified key per capability, each under the shared "LO Capabilities." section, then reads every
 * key from the static source capabilities in a single pass. Fifteen of the values are booleans and
 * one, the list of available LO channels, is a sequence of strings. Every property is get-only, so
 * the whole set is fixed once construction finishes.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class LOCapabilities : ILOCapabilities
    {
        /// <summary>
        /// Always the empty string: it is set by this initializer and never assigned anywhere else
        /// in the class.
        /// </summary>
        public string UnnamedLO { get; } = string.Empty;

        /// <summary>
        /// Lookups are independent of each other, so their order below does not matter; each one
        /// writes only its own property.
        /// </summary>
        public LOCapabilities(StaticSourceCapabilities staticSourceCapabilities)
        {
            // Every key pairs a capability name with the same "LO Capabilities." section, so a key
            // only resolves if the capability data nests that name under that section.
            string loConfigurationSupportedKey = JsonParser.CreateQualifiedString("LO Configuration Supported", "LO Capabilities.");
            string availableLOChannelsKey = JsonParser.CreateQualifiedString("Available LO Channels", "LO Capabilities.");

            // Upconverter Capabilities
            string upconverterFrequencyOffsetModeSupportedKey = JsonParser.CreateQualifiedString("Upconverter Frequency Offset Mode Supported", "LO Capabilities.");
            // The six keys from here through the PLL fractional mode key feed the upconverter and
            // LO tuning flags assigned further down.
            string upconverterCenterFrequencySupportedKey = JsonParser.CreateQualifiedString("Upconverter Center Frequency Supported", "LO Capabilities.");
            string upconverterFrequencyOffsetSupportedKey = JsonParser.CreateQualifiedString("Upconverter Frequency Offset Supported", "LO Capabilities.");
            string loFrequencyStepSizeSupportedKey = JsonParser.CreateQualifiedString("LO Frequency Step Size Supported", "LO Capabilities.");
            string loVcoFrequencyStepSizeSupportedKey = JsonParser.CreateQualifiedString("LO VCO Frequency Step Size Supported", "LO Capabilities.");
            string loPllFractionalModeEnabledSupportedKey = JsonParser.CreateQualifiedString("LO PLL Fractional Mode Enabled Supported", "LO Capabilities.");

            // LOCapabilities
            string loFrequencySupportedKey = JsonParser.CreateQualifiedString("LO Frequency Supported", "LO Capabilities.");
            string loInPowerSupportedKey = JsonParser.CreateQualifiedString("LO In Power Supported", "LO Capabilities.");
            string loOutEnabledSupportedKey = JsonParser.CreateQualifiedString("LO Out Enabled Supported", "LO Capabilities.");
            string loOutPowerSupportedKey = JsonParser.CreateQualifiedString("LO Out Power Supported", "LO Capabilities.");
            string rfInLOExportEnabledSupportedKey = JsonParser.CreateQualifiedString("RF In LO Export Enabled Supported", "LO Capabilities.");
            string loOutExportConfigureFromRfsaSupportedKey = JsonParser.CreateQualifiedString("LO Out Export Configure From RFSA Supported", "LO Capabilities.");
            string loSourceSupportedKey = JsonParser.CreateQualifiedString("LO Source Supported", "LO Capabilities.");
            string loopBandwidthSupportedKey = JsonParser.CreateQualifiedString("Loop Bandwidth Supported", "LO Capabilities.");

            LOConfigurationSupported = staticSourceCapabilities.GetCapabilityValue<bool>(loConfigurationSupportedKey);
            // The only non-boolean lookup here; the returned sequence is assigned directly, with
            // no filtering or validation in this class.
            AvailableLOChannels = staticSourceCapabilities.GetCapabilityValue<IEnumerable<string>>(availableLOChannelsKey);
            UpconverterFrequencyOffsetModeSupported = staticSourceCapabilities.GetCapabilityValue<bool>(upconverterFrequencyOffsetModeSupportedKey);
            UpconverterCenterFrequencySupported = staticSourceCapabilities.GetCapabilityValue<bool>(upconverterCenterFrequencySupportedKey);
            UpconverterFrequencyOffsetSupported = staticSourceCapabilities.GetCapabilityValue<bool>(upconverterFrequencyOffsetSupportedKey);
            LOFrequencyStepSizeSupported = staticSourceCapabilities.GetCapabilityValue<bool>(loFrequencyStepSizeSupportedKey);
            LOVcoFrequencyStepSizeSupported = staticSourceCapabilities.GetCapabilityValue<bool>(loVcoFrequencyStepSizeSupportedKey);
            LOPllFractionalModeEnabledSupported = staticSourceCapabilities.GetCapabilityValue<bool>(loPllFractionalModeEnabledSupportedKey);
            LOFrequencySupported = staticSourceCapabilities.GetCapabilityValue<bool>(loFrequencySupportedKey);
            LOInPowerSupported = staticSourceCapabilities.GetCapabilityValue<bool>(loInPowerSupportedKey);
            LOOutEnabledSupported = staticSourceCapabilities.GetCapabilityValue<bool>(loOutEnabledSupportedKey);
            LOOutPowerSupported = staticSourceCapabilities.GetCapabilityValue<bool>(loOutPowerSupportedKey);
            RFInLOExportEnabledSupported = staticSourceCapabilities.GetCapabilityValue<bool>(rfInLOExportEnabledSupportedKey);
            LOOutExportConfigureFromRfsaSupported = staticSourceCapabilities.GetCapabilityValue<bool>(loOutExportConfigureFromRfsaSupportedKey);
            LOSourceSupported = staticSourceCapabilities.GetCapabilityValue<bool>(loSourceSupportedKey);
            LoopBandwidthSupported = staticSourceCapabilities.GetCapabilityValue<bool>(loopBandwidthSupportedKey);
        }

        #region Public Properties

        /// <summary>
        /// This flag is not combined with the finer-grained flags below; each of those is read on
        /// its own and is not forced to false when this one is false.
        /// </summary>
        public bool LOConfigurationSupported { get; }

        /// <summary>
        /// Channel names exactly as the capability data lists them.
        /// </summary>
        public IEnumerable<string> AvailableLOChannels { get; }

        /// <summary>
        /// The next six flags come from the keys built after the Upconverter Capabilities comment
        /// in the constructor.
        /// </summary>
        public bool UpconverterFrequencyOffsetModeSupported { get; }

        public bool UpconverterCenterFrequencySupported { get; }

        public bool UpconverterFrequencyOffsetSupported { get; }

        public bool LOFrequencyStepSizeSupported { get; }

        public bool LOVcoFrequencyStepSizeSupported { get; }

        public bool LOPllFractionalModeEnabledSupported { get; }

        /// <summary>
        /// The remaining flags come from the keys built after the LOCapabilities comment in the
        /// constructor.
        /// </summary>
        public bool LOFrequencySupported { get; }

        public bool LOInPowerSupported { get; }

        public bool LOOutEnabledSupported { get; }

        public bool LOOutPowerSupported { get; }

        public bool RFInLOExportEnabledSupported { get; }

        public bool LOOutExportConfigureFromRfsaSupported { get; }

        public bool LOSourceSupported { get; }

        public bool LoopBandwidthSupported { get; }

        #endregion
    }
}
