namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal.ErrorInformationProviders
{
    /// <summary>
    /// Marks error information providers that apply to the NI-RFSG driver.
    /// </summary>
    internal sealed class ExportRFSigGenErrorInformationProviderAttribute : ExportDriverSpecificErrorInformationProviderAttribute
    {
        /// <summary>
        /// The driver name passed to the base is the one the factory is exported under.
        /// </summary>
        public ExportRFSigGenErrorInformationProviderAttribute() :
            base(DriverFactory.UnlocalizedDriverName)
        {
        }
    }
}
