// Stand-in for the RFSG .NET driver (NationalInstruments.ModularInstruments.NIRfsg): its enums,
// terminal-name constants and warning event arguments.
using System;

namespace NationalInstruments.ModularInstruments.NIRfsg
{
    public enum RfsgGenerationStatus { Idle, InProgress }

    public enum RfsgRFPowerLevelType { AveragePower = 7000, PeakPower = 7001 }

    [Flags]
    public enum RfsgResetStepsToOmit { None = 0, Routes = 1 }

    public enum RfsgSParameterOrientation { TestPortModule1, TestPortModule2 }

    public enum RfsgLinearInterpolationFormat { MagnitudeInDb, MagnitudeInVoltsRms, MagnitudeInWatts }

    public enum RfsgDeembeddingType { None, CustomTable, Measured }

    [Flags]
    public enum RfsgSelfCalibrationSteps
    {
        None = 0,
        LocalOscillatorAlignment = 1,
        PowerLevelAccuracy = 2,
        ResidualLocalOscillatorPower = 4,
        RfAlignment = 8,
        SynthesizerAlignment = 16
    }

    public sealed class RfsgWarningEventArgs : EventArgs
    {
        public RfsgWarningEventArgs(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }

        public string Message { get; }
    }

    public static class RfsgPulseModulationSource
    {
        public const string PulseIn = "PulseIn";
        public const string Marker0 = "Marker0";
        public const string Marker1 = "Marker1";
        public const string Marker2 = "Marker2";
        public const string Marker3 = "Marker3";
    }

    public static class RfsgExportedPulseModulationEventOutputTerminal
    {
        public const string Disable = "";
        public const string PulseOut = "PulseOut";
    }

    public static class RfsgFrequencyReferenceSource
    {
        public const string OnboardClock = "OnboardClock";
        public const string ReferenceIn = "RefIn";
        public const string PxiClock = "PXI_CLK";
        public const string ClockIn = "ClkIn";
        public const string ReferenceIn2 = "RefIn2";
        public const string PxiClockMaster = "PXI_ClkMaster";
    }

    public static class RfsgFrequencyReferenceExportedOutputTerminal
    {
        public const string DoNotExport = "";
        public const string ClockOut = "ClkOut";
        public const string ReferenceOut = "RefOut";
        public const string ReferenceOut2 = "RefOut2";
    }

    public static class RfsgDigitalEdgeStartTriggerSource
    {
        public const string Pfi0 = "PFI0";
        public const string Pfi1 = "PFI1";
        public const string Pfi2 = "PFI2";
        public const string Pfi3 = "PFI3";
        public const string PxiTriggerLine0 = "PXI_Trig0";
        public const string PxiTriggerLine1 = "PXI_Trig1";
        public const string PxiTriggerLine2 = "PXI_Trig2";
        public const string PxiTriggerLine3 = "PXI_Trig3";
        public const string PxiTriggerLine4 = "PXI_Trig4";
        public const string PxiTriggerLine5 = "PXI_Trig5";
        public const string PxiTriggerLine6 = "PXI_Trig6";
        public const string PxiTriggerLine7 = "PXI_Trig7";
        public const string PxiStarLine = "PXI_STAR";
        public const string PXIeDStarB = "PXIe_DStarB";
        public const string TriggerInputTerminal = "TrigIn";
    }

    public static class RfsgStartTriggerExportedOutputTerminal
    {
        public const string DoNotExport = "";
        public const string Pfi0 = "PFI0";
        public const string Pfi1 = "PFI1";
        public const string Pfi4 = "PFI4";
        public const string Pfi5 = "PFI5";
        public const string PxiTriggerLine0 = "PXI_Trig0";
        public const string PxiTriggerLine1 = "PXI_Trig1";
        public const string PxiTriggerLine2 = "PXI_Trig2";
        public const string PxiTriggerLine3 = "PXI_Trig3";
        public const string PxiTriggerLine4 = "PXI_Trig4";
        public const string PxiTriggerLine5 = "PXI_Trig5";
        public const string PxiTriggerLine6 = "PXI_Trig6";
        public const string PXIeDStarC = "PXIe_DStarC";
        public const string TriggerOutputTerminal = "TrigOut";
    }

    public static class RfsgStartedEventExportedOutputTerminal
    {
        public const string DoNotExport = "";
        public const string Pfi1 = "PFI1";
        public const string Pfi4 = "PFI4";
        public const string Pfi5 = "PFI5";
        public const string PxiTriggerLine0 = "PXI_Trig0";
        public const string PxiTriggerLine1 = "PXI_Trig1";
        public const string PxiTriggerLine2 = "PXI_Trig2";
        public const string PxiTriggerLine3 = "PXI_Trig3";
        public const string PxiTriggerLine4 = "PXI_Trig4";
        public const string PxiTriggerLine5 = "PXI_Trig5";
        public const string PxiTriggerLine6 = "PXI_Trig6";
        public const string PXIeDStarC = "PXIe_DStarC";
    }

    public static class RfsgLocalOscillatorSource
    {
        public const string Onboard = "Onboard";
        public const string LOIn = "LO_In";
        public const string Secondary = "Secondary";
        public const string SGSAShared = "SG_SA_Shared";
        public const string AutomaticSGSAShared = "Automatic_SG_SA_Shared";
    }
}

namespace NationalInstruments.ModularInstruments.NIRfsg.Restricted
{
    public enum PrivilegeLevel { DebugOnly, DebugWithDriverChanges, Monitor, Control }

    public enum RfsgAttributeAuthor { Default, User }
}
