namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal.ErrorInformationProviders
{
    /// <summary>
    /// Marks error information providers that apply to the NI-RFSG driver.
    /// </summary>
    internal sealed class ExportRFSigGenErrorInformationProviderAttribute : ExportDriverSpecificErrorInformationProviderAttribute
    {
        /// <summary>
        /// The driver name passed to the base must match the driver name used for this driver
        /// elsewhere, "NI-RFSG".
        /// </summary>
        public ExportRFSigGenErrorInformationProviderAttribute() :
            base("NI-RFSG")
        {
        }
    }
}
