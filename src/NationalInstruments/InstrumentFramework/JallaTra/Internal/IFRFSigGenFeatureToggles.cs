using NationalInstruments.FeatureToggles;

namespace NationalInstruments.InstrumentFramework.JallaTra.Internal
{
    /// <summary>
    /// Feature toggles of the RF signal generator driver, read from the host's toggle service.
    /// </summary>
    internal static class IFRFSigGenFeatureToggles
    {
        public const string PulseModulationFeatureToggle = "RFSigGen.PulseModulation";

        public static bool IsPulseModulationEnabled => FeatureToggleService.IsEnabled(PulseModulationFeatureToggle);
    }
}
