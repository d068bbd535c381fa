namespace NationalInstruments.InstrumentFramework.JallaTra.Internal
{
    /// <summary>
    /// Identifies the driver group this plug-in registers its factory and sessions under.
    /// </summary>
    internal static class ProductDetails
    {
        public const string DriverGroupId = "RFSigGen";
    }
}
