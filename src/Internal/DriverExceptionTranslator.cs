using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using System;
using System.Diagnostics;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    /// <summary>
    /// Maps driver exceptions whose error code has an entry in
    /// Constants.DriverErrorCodesToBeOverridden to error details carrying that entry's learn-more
    /// text.
    /// </summary>
    internal sealed class DriverExceptionTranslator : BaseDriverExceptionTranslator
    {
        protected override bool CanDriverTranslate(Exception e)
        {
            int errorCode = e.GetErrorCodeFromException();

            return Constants.DriverErrorCodesToBeOverridden.ContainsKey(errorCode);
        }

        protected override bool TryTranslateDriverException(Exception e, string title, out IErrorInformation errorInformation)
        {
            errorInformation = null;
            int errorCode = e.GetErrorCodeFromException();

            // Only override error code and learn more link.
            if (errorCode >= 0)
            {
                // This implies that the error code is a warning, which the RFSigGen driver does not report.
                System.Diagnostics.Debug.Fail("errorCode: " + errorCode.ToString() + " has been extracted from an exception for RFSigGen driver. There are no warnings for RFSigGen driver." +
                    "Please triage this issue. If nothing can be done about it, please add it in CanDriverTranslate to prevent this code path from being executed.");
                // Returning true with errorInformation still null marks a non-negative code as
                // handled without producing error details.
                return true;
            }

            string htmlReferenceDescription = string.Empty;
            if (Constants.DriverErrorCodesToBeOverridden.TryGetValue(errorCode, out string htmlLearnMoreText))
            {
                // Pass along an empty string as the reference description. Otherwise, the driver exception's message will be inserted in the error code cell.
                // This would not be desirable as it also displays the API name, parameters and the original error code.
                errorInformation = new ErrorInformation(title, htmlLearnMoreText, htmlReferenceDescription, errorCode);
                // The title and learn-more text replace the driver's message, and the original
                // error code is kept.
                return true;
            }

            // Codes with no entry fall through to the default handling.
            return false;
        }
    }
}
