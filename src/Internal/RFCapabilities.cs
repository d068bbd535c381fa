/*
 * Builds the RF capability set of a source from the static source capabilities. Nine booleans are
 * read with GetBooleanCapabilityValue under the "RF Capabilities." qualified keys. The supported
 * power level types arrive as strings and are translated to PowerLevelType values through a fixed
 * lookup table. All properties are get-only and set only in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class RFCapabilities:IRFCapabilities
    {
        /// <summary>
        /// Maps the exact strings used in the capability data to PowerLevelType; only "Average" and
        /// "Peak" are recognized, and matching is case-sensitive because the dictionary uses the
        /// default string comparer.
        /// </summary>
        private static readonly IDictionary<string, PowerLevelType> _jsonValuesForPowerLevelTypes =
            new Dictionary<string, PowerLevelType>
            {
                ["Average"] = PowerLevelType.Average,
                ["Peak"] = PowerLevelType.Peak
            };

        public RFCapabilities(StaticSourceCapabilities staticSourceCapabilities)
        {
            ExternalGainSupported = staticSourceCapabilities.
                GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("External Gain Supported", "RF Capabilities."));

            PowerLevelSupported = staticSourceCapabilities.
                GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Power Level Supported", "RF Capabilities."));

            IQOutPortSupported = staticSourceCapabilities.
                GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("IQ Out Port Supported", "RF Capabilities."));

            // Select is deferred, so the mapping runs each time the property is enumerated rather
            // than here. For example, ["Peak", "Average"] yields Peak then Average, in source
            // order. A string missing from the table throws KeyNotFoundException only at
            // enumeration, not at construction.
            SupportedPowerLevelTypes =
                staticSourceCapabilities.GetCapabilityValue<IEnumerable<string>>(JsonParser.CreateQualifiedString("Supported Power Level Types", "RF Capabilities."))
                    .Select(value => _jsonValuesForPowerLevelTypes[value]);

            PeakEnvelopePowerSupported = staticSourceCapabilities.                
                GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Peak Envelope Power Supported", "RF Capabilities."));

            AmplitudeSettlingSupported = staticSourceCapabilities.
                GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Amplitude Settling Supported", "RF Capabilities."));

            FrequencySettlingSupported = staticSourceCapabilities.
                GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Frequency Settling Supported", "RF Capabilities."));

            ThermalCorrectionHeadroomRangeSupported = staticSourceCapabilities.
                GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Thermal Correction Headroom Range Supported", "RF Capabilities."));

            PulseModulationSupported = staticSourceCapabilities.
                GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Pulse Modulation Supported", "RF Capabilities."));

            SelectedPathSupported = staticSourceCapabilities.
                GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Selected Path Supported", "RF Capabilities."));
        }

        #region Public Properties

        public bool ExternalGainSupported { get; }

        public bool PowerLevelSupported { get; }

        public bool IQOutPortSupported { get; }

        /// <summary>
        /// Yields the mapped values lazily; each enumeration repeats the dictionary lookups.
        /// </summary>
        public IEnumerable<PowerLevelType> SupportedPowerLevelTypes { get; }

        public bool PeakEnvelopePowerSupported { get; }

        public bool AmplitudeSettlingSupported { get; }

        public bool FrequencySettlingSupported { get; }

        public bool ThermalCorrectionHeadroomRangeSupported { get; }

        public bool PulseModulationSupported { get; }

        public bool SelectedPathSupported { get; }
        #endregion
    }
}
