// Stand-in for the host framework's resource strings (Resources, RF.Resources,
// RFSigGen.Resources) and its error-information provider contract (RF.Resources.Internal).
using System;

namespace NationalInstruments.InstrumentFramework.Resources
{
    public static class Strings
    {
        public static string Simulated => "Simulated";
    }
}

namespace NationalInstruments.InstrumentFramework.RFSigGen.Resources
{
    public static class Strings
    {
        public static string MinimumPeakPowerLevel => "Minimum peak power level";

        public static string MaximumPeakPowerLevel => "Maximum peak power level";

        public static string SelfCalDurationSeveralMinutesMessageProperty => "Self-calibration takes several minutes.";

        public static string SelfCalDurationUpToThirtyMinutesMessageProperty => "Self-calibration takes up to 30 minutes.";

        public static string SelfCalDurationUpToAnHourMessageProperty => "Self-calibration takes up to an hour.";
    }
}

namespace NationalInstruments.InstrumentFramework.RF.Resources
{
    public static class Strings
    {
        public static string SharedResourceInUseErrorMessageHeader => "A resource this device shares is in use.";

        public static string LoadingCustomBitfileSucceededMessageTitle => "Loaded the custom bitfile {0}.";

        public static string LoadingCustomBitfileFailedWarningTitle => "Could not load the custom bitfile {0}.";

        public static string LoadingCustomBitfileFailedWarningMessage => "The device was opened with its default bitfile.";

        public static string HowToUpdateBitfileMessage => "Choose the custom bitfile in the device's preferences.";

        public static string LoadTableFromS2PFileWarning => "The de-embedding table could not be loaded from the S2P file.";
    }
}

namespace NationalInstruments.InstrumentFramework.RF.Resources.Internal
{
    public interface IErrorInformationProvider
    {
        NotificationIdentifier NotificationIdentifier { get; }

        bool CanProvideErrorInformation(Exception exception);

        int GetErrorCode(Exception exception);

        string GetShortDescription(Exception exception);

        string GetLongDescription(Exception exception);
    }
}
