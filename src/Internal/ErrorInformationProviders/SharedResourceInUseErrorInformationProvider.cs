/*
 * Recognizes driver exceptions whose message contains the shared-resource-in-use code and reports
 * them as a SharedResourceInUse notification, with that code and a short description made of a
 * resource header, a blank line and the driver's own message. The long description is always
 * empty.
 */
using NationalInstruments.InstrumentFramework.RF.Resources.Internal;
using System;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal.ErrorInformationProviders
{
    [ExportRFSigGenErrorInformationProvider]
    internal sealed class SharedResourceInUseErrorInformationProvider : IErrorInformationProvider
    {
        public NotificationIdentifier NotificationIdentifier
        {
            get
            {
                return NotificationIdentifier.SharedResourceInUse;
            }
        }

        public bool CanProvideErrorInformation(Exception exception)
        {
            // A plain substring test on the message text: the decimal form of the code must appear
            // in it verbatim.
            return (exception.Message.Contains(SharedResourceInUseErrorCode.ToString()));
        }

        public int GetErrorCode(Exception exception)
        {
            // Any exception this provider does not recognize yields 0 rather than the code.
            if (!CanProvideErrorInformation(exception))
                return 0;

            return SharedResourceInUseErrorCode;
        }

        public string GetLongDescription(Exception exception)
        {
            return string.Empty;
        }

        public string GetShortDescription(Exception exception)
        {
            return RF.Resources.Strings.SharedResourceInUseErrorMessageHeader +
                    "\n" +
                    "\n" +
                    exception.Message;
        }

        public const int SharedResourceInUseErrorCode = -1074097852;
    }
}
