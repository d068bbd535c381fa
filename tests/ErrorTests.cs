/*
 * Checks how driver errors are classified: the monitor-mode flags the driver operations give an
 * exception, the exception translator that rewrites chosen error codes, and the error-information
 * provider for a shared resource in use. Each test builds its exceptions directly, so no device or
 * session is opened.
 */
using System;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.ModularInstruments.NIRfsg;
using Xunit;

namespace Tests
{
    public sealed class ErrorTests : IDisposable
    {
        /// <summary>
        /// Error code the tests treat as the device-in-use case; -1 is used throughout as a code
        /// that is not listed.
        /// </summary>
        private const int DeviceInUseCode = -1074097791;
        private readonly Host _host = new Host();

        public void Dispose() => _host.Dispose();

        [Fact]
        public void MonitorModeFlagsFollowTheErrorCode()
        {
            // Only the operations object is needed to classify an exception, so no session is
            // created for it.
            var operations = _host.Factory.CreateDriverOperations(_host.DeviceManager, _host.Notifications, false);

            Assert.Equal(MonitorModeExceptionFlags.ChangeMonitorModeAndSuppress, operations.GetFlagsForMonitorModeException(new RfsgException(DeviceInUseCode, "In use.")));
            Assert.Equal(MonitorModeExceptionFlags.NotApplicable, operations.GetFlagsForMonitorModeException(new RfsgException(-1, "Other.")));
            // A debug controller that does not support the mode gets the same flags as the in-use
            // code.
            Assert.Equal(MonitorModeExceptionFlags.ChangeMonitorModeAndSuppress, operations.GetFlagsForMonitorModeException(new DebugControllerModeNotSupportedException()));
        }

        [Fact]
        public void TheTranslatorOverridesOnlyTheListedCodes()
        {
            var translator = DriverPluginLoader.LoadExceptionTranslator(Host.PluginAssembly);

            Assert.True(translator.TryTranslate(new RfsgException(DeviceInUseCode, "In use."), "Start failed", out var errorInformation));
            // The title is the caller's message, the reference description is empty, and the
            // learn-more text carries the in-use explanation.
            Assert.Equal(("Start failed", DeviceInUseCode, string.Empty), (errorInformation.Title, errorInformation.ErrorCode, errorInformation.ReferenceDescription));
            Assert.Contains("Another program is using this device.", errorInformation.LearnMoreText);
            // An unlisted code is not translated, and the method returns false.
            Assert.False(translator.TryTranslate(new RfsgException(-1, "Other."), "Start failed", out _));
        }

        [Fact]
        public void TheSharedResourceInUseProviderRecognisesItsCode()
        {
            // Single requires that the plug-in exports exactly one provider for this driver name.
            var provider = DriverPluginLoader.LoadErrorInformationProviders(Host.PluginAssembly, "NI-RFSG").Single();
            var inUse = new RfsgException(-1074097852, "The LO is in use.");

            Assert.Equal(NotificationIdentifier.SharedResourceInUse, provider.NotificationIdentifier);
            // GetErrorCode returns the code only for the provider's own error, and 0 for any
            // other.
            Assert.Equal((-1074097852, 0), (provider.GetErrorCode(inUse), provider.GetErrorCode(new RfsgException(-1, "Other."))));
            // The short description is a fixed sentence, a blank line, then "Error", the code and
            // the exception message.
            Assert.Equal("A resource this device shares is in use.\n\nError -1074097852: The LO is in use.", provider.GetShortDescription(inUse));
            Assert.Equal(string.Empty, provider.GetLongDescription(inUse));
        }
    }
}
