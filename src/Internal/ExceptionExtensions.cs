using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.Debug;
using System;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Flags combine with bitwise OR, so one error code can ask for both suppression and a
        /// monitor mode change; an error matching none of the lists stays NotApplicable.
        /// </summary>
        public static MonitorModeExceptionFlags GetFlagsForMonitorModeException(this Exception e)
        {
            MonitorModeExceptionFlags monitorModeExceptionFlags = MonitorModeExceptionFlags.NotApplicable;
            // The code is matched against the two lists below in turn, so a code present in both
            // lists sets both flags.
            int errorCode = e.GetErrorCodeFromException();

            // Note : If an exception has both a TriggerActionNotSupported and DriverErrorCode which needs to be suppressed, we cannot return TriggerActionNotSupported
            // as we will not be able to suppress exceptions which are already committed. Additional exceptions could also occur while suppressing exceptions

            // Errors suppressed in Monitor Mode
            if (Constants.DriverErrorCodesToBeSuppressed.Contains(errorCode))
            {
                monitorModeExceptionFlags |= MonitorModeExceptionFlags.SuppressException;
            }

            // Errors requiring Monitor Mode Change
            if (Constants.DriverErrorCodesRequiringMonitorModeChange.Contains(errorCode))
            {
                monitorModeExceptionFlags |= MonitorModeExceptionFlags.ChangeMonitorMode;
            }

            // Debug control software mode not supported
            if (e is DebugControllerModeNotSupportedException)
            {
                // A debug controller that cannot run in the current mode is always handled by
                // changing mode and suppressing, whatever its error code.
                monitorModeExceptionFlags |= MonitorModeExceptionFlags.ChangeMonitorModeAndSuppress;
            }

            return monitorModeExceptionFlags;
        }
    }
}
