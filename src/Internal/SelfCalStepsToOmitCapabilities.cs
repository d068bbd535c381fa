/*
 * Describes which self-calibration steps can be omitted. Six steps are fixed to false in code,
 * while five are read as booleans from the capability data under the "SelfCal Steps To Omit
 * Capabilities." qualified keys. Everything is set once in the constructor and exposed through
 * get-only properties.
 */
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RF.Calibration;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class SelfCalStepsToOmitCapabilities : ISelfCalStepsToOmitCapabilities
    {
        public SelfCalStepsToOmitCapabilities(StaticSourceCapabilities staticSourceCapabilities)
        {
            // Assignments alternate between constants and lookups: preselector alignment, gain
            // reference, IF flatness, digitizer self-cal, amplitude accuracy and DC offset are
            // always false, whatever the capability data says.
            PreselectorAlignmentSupported = false;
            GainReferenceSupported = false;
            IFFlatnessSupported = false;
            DigitizerSelfCalSupported = false;
            // This lookup and the ones for residual LO power, image suppression, synthesizer
            // alignment and power level accuracy use the same section prefix, so all of them must
            // sit under that section in the capability data.
            LOSelfCalSupported = staticSourceCapabilities.GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("LO Self Cal Supported", "SelfCal Steps To Omit Capabilities."));
            AmplitudeAccuracySupported = false;
            ResidualLOPowerSupported = staticSourceCapabilities.GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Residual LO Power Supported", "SelfCal Steps To Omit Capabilities."));
            ImageSuppressionSupported = staticSourceCapabilities.GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Image Suppression Supported", "SelfCal Steps To Omit Capabilities."));
            // The capability key is spelled "Synthesizer Alignment Supported", independently of
            // the property name it is assigned to.
            SynthesizerAlignemntSupported = staticSourceCapabilities.GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Synthesizer Alignment Supported", "SelfCal Steps To Omit Capabilities."));
            DCOffsetSupported = false;
            PowerLevelAccuracySupported = staticSourceCapabilities.GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Power Level Accuracy Supported", "SelfCal Steps To Omit Capabilities."));
        }

        #region Public Properties

        public bool PreselectorAlignmentSupported { get; }

        public bool GainReferenceSupported { get; }

        public bool IFFlatnessSupported { get; }

        public bool DigitizerSelfCalSupported { get; }

        public bool LOSelfCalSupported { get; }

        public bool AmplitudeAccuracySupported { get; }

        public bool ResidualLOPowerSupported { get; }

        public bool ImageSuppressionSupported { get; }

        public bool SynthesizerAlignemntSupported { get; }

        public bool DCOffsetSupported { get; }

        public bool PowerLevelAccuracySupported { get; }

        #endregion
    }
}
