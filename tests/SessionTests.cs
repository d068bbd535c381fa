/*
 * Tests the RFSG driver operations through a `Host` fixture. Each test opens sessions for named
 * sources, drives them through the operations object, and checks driver setup strings, attribute
 * values, generation status, notifications and exported configuration. xUnit builds a new class
 * instance per test, so every test gets its own `Host`, and `Dispose` releases it afterwards.
 * `Host.SessionOf` and `Host.Source` turn a source name into the session object and the source
 * argument that the operations calls take. Preferences outlive a single test, so the bitfile test
 * puts its preference back in a `finally` block.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RFSigGen;
using NationalInstruments.ModularInstruments.NIRfsg;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public sealed class SessionTests : IDisposable
    {
        /// <summary>
        /// Attribute ids passed to the typed Set/Get attribute calls below. `PeakPower` is the
        /// power level type value that a fresh or reset session is expected to report.
        /// </summary>
        private const int FrequencyId = 1250001;
        private const int OutputEnabledId = 1250004;
        private const int PowerLevelTypeId = 1150043;
        private const int PeakPower = 7001;
        /// <summary>
        /// Created per test instance and disposed by `Dispose`, so devices, sessions and
        /// notifications never leak between tests.
        /// </summary>
        private readonly Host _host = new Host();

        public void Dispose() => _host.Dispose();

        /// <summary>
        /// Wraps a source name in the channel parameters that every attribute call takes.
        /// </summary>
        private static BaseChannelParameters Channel(string source) => new BaseChannelParameters(source);

        [Fact]
        public void SessionsAreOpenedWithTheirOptionStringAndPluginDefaults()
        {
            // A hardware session's driver setup carries the operations' session identifier, a
            // client name and channel "0". The simulated Sim1 instead gets a model and no channel
            // key. Both sessions start with the plugin defaults: output disabled and `PeakPower`
            // as the power level type.
            var operations = _host.OpenSession("PXI5860", SessionType.Hardware);
            _host.AddSession(operations, "Sim1", SessionType.Simulated);

            var setup = Host.SessionOf(operations, "PXI5860").DriverSetup;
            Assert.Equal(operations.SessionParameters.UniqueSessionIdentifier.ToString(), setup["SessionIdentifier"]);
            Assert.StartsWith("RFSG in ", setup["SessionClientName"]);
            Assert.Equal("0", setup["channel"]);
            Assert.Equal("NI PXIe-5841", Host.SessionOf(operations, "Sim1").DriverSetup["Model"]);
            operations.GetDesiredBooleanAttribute(Channel("Sim1"), OutputEnabledId, string.Empty, out var outputEnabled);
            operations.GetIntegerAttribute(Channel("PXI5860"), PowerLevelTypeId, string.Empty, out var powerLevelType);
            Assert.Equal((false, PeakPower), (outputEnabled, powerLevelType));
            Assert.False(Host.SessionOf(operations, "Sim1").DriverSetup.ContainsKey("channel"));

            // Closing each source by name removes its session, so the channel no longer reports as
            // enabled.
            operations.CloseSession(Host.Source("Sim1"));
            operations.CloseSession(Host.Source("PXI5860"));
            Assert.False(operations.QueryChannelEnabled("PXI5860"));
        }

        [Fact]
        public void ADeadHardwareSessionIsReplaced()
        {
            // The session object is kept so the test can prove by reference that the closed
            // session is rebuilt rather than reused.
            var operations = _host.OpenSession("Dev1", SessionType.Hardware);
            var dead = Host.SessionOf(operations, "Dev1");
            operations.CloseHardwareSessions();

            // Asking again for the same source must replace the session that
            // `CloseHardwareSessions` closed. The new one reports `NotGenerating`.
            operations.CreateSessionForSource(Host.Source("Dev1"), SessionType.Hardware);

            Assert.NotSame(dead, Host.SessionOf(operations, "Dev1"));
            Assert.Equal(GenerationStatus.NotGenerating, operations.QueryGenerationStatus(Host.Source("Dev1")));
        }

        [Fact]
        public void ACustomBitfileIsAnnouncedAndOneThatFailsIsRetriedWithoutIt()
        {
            // An existing bitfile for this preference key adds a Bitfile entry to the driver setup
            // and produces exactly one Message notification.
            PreferencesHelper.SetPreference(null, "CustomBitfile.5841", _host.CreateFile(".lvbitx"));
            try
            {
                var operations = _host.OpenSession("Dev1", SessionType.Hardware);
                Assert.True(Host.SessionOf(operations, "Dev1").DriverSetup.ContainsKey("Bitfile"));
                Assert.Equal(NotificationKind.Message, _host.Notifications.Single().Kind);

                // A path that cannot be loaded does not stop the session from opening. The session
                // is retried without the Bitfile entry, and a warning names the path in its title.
                PreferencesHelper.SetPreference(null, "CustomBitfile.5841", "/missing.lvbitx");
                _host.AddSession(operations, "Dev2", SessionType.Hardware);
                Assert.False(Host.SessionOf(operations, "Dev2").DriverSetup.ContainsKey("Bitfile"));
                Assert.Equal("Could not load the custom bitfile /missing.lvbitx.", _host.Notifications.Last(notification => notification.Kind == NotificationKind.Warning).Title);
            }
            finally
            {
                // Clearing the preference keeps it from reaching later tests.
                PreferencesHelper.SetPreference(null, "CustomBitfile.5841", null);
            }
        }

        [Fact]
        public void GenerationStartsIdleSessionsAndStopsEveryOneIgnoringFailures()
        {
            var operations = _host.OpenSession("Dev1");
            _host.AddSession(operations, "Dev2", SessionType.Simulated);

            // The second `Start` must not fail on sessions that are already generating, because
            // only idle sessions are started.
            operations.Start();
            operations.Start();
            Assert.Equal(GenerationStatus.Generating, operations.QueryGenerationStatus(Host.Source("Dev2")));
            operations.Abort();
            Assert.Equal(GenerationStatus.NotGenerating, operations.QueryGenerationStatus(Host.Source("Dev2")));
            operations.Start();
            // Closing Dev1 behind the operations' back makes stopping it fail. `Stop` must still
            // go on and stop Dev2.
            Host.SessionOf(operations, "Dev1").Close();
            operations.Stop();
            Assert.Equal(GenerationStatus.NotGenerating, operations.QueryGenerationStatus(Host.Source("Dev2")));
        }

        [Fact]
        public void ResetKeepsRoutesAndReappliesThePluginDefaults()
        {
            // After `Reset` the exported start trigger route survives, while frequency, power
            // level type and output return to the defaults: 0.0, `PeakPower` and false.
            const int StartTriggerExportOutputTerminalId = 1150003;
            var operations = _host.OpenSession("Dev1");
            operations.SetStringAttribute(Channel("Dev1"), StartTriggerExportOutputTerminalId, string.Empty, "PFI0");
            operations.SetDoubleAttribute(Channel("Dev1"), FrequencyId, string.Empty, 2e9);
            operations.SetIntegerAttribute(Channel("Dev1"), PowerLevelTypeId, string.Empty, 7000);
            operations.SetBooleanAttribute(Channel("Dev1"), OutputEnabledId, string.Empty, true);

            operations.Reset();

            operations.GetDesiredStringAttribute(Channel("Dev1"), StartTriggerExportOutputTerminalId, string.Empty, out var terminal);
            operations.GetDesiredDoubleAttribute(Channel("Dev1"), FrequencyId, string.Empty, out var frequency);
            operations.GetDesiredIntegerAttribute(Channel("Dev1"), PowerLevelTypeId, string.Empty, out var powerLevelType);
            operations.GetDesiredBooleanAttribute(Channel("Dev1"), OutputEnabledId, string.Empty, out var outputEnabled);
            Assert.Equal(("PFI0", 0.0, PeakPower, false), (terminal, frequency, powerLevelType, outputEnabled));
        }

        [Fact]
        public void CloseDisposesEverySessionEvenWhenDisablingOutputFails()
        {
            // Dev1 is closed out of band so that disabling its output during `Close` fails.
            // `Close` must still dispose Dev2: its session then throws `RfsgException` and its
            // channel is no longer enabled.
            var operations = _host.OpenSession("Dev1", SessionType.Hardware);
            _host.AddSession(operations, "Dev2", SessionType.Hardware);
            var session = Host.SessionOf(operations, "Dev2");
            Host.SessionOf(operations, "Dev1").Close();

            operations.Close();

            Assert.Throws<RfsgException>(() => session.CheckGenerationStatus());
            Assert.False(operations.QueryChannelEnabled("Dev2"));
        }

        [Fact]
        public void AttributesAreSetAndReadByIdAsDesiredAndResolvedValues()
        {
            var operations = _host.OpenSession("Dev1");
            var channel = Channel("Dev1");
            // Ids 1 to 4 with the context "ctx" round-trip through each typed setter and getter.
            // 1L << 40 is 1099511627776, which would not survive truncation to 32 bits.
            operations.SetBooleanAttribute(channel, 1, "ctx", true);
            operations.SetIntegerAttribute(channel, 2, "ctx", 3);
            operations.SetLongAttribute(channel, 3, "ctx", 1L << 40);
            operations.SetStringAttribute(channel, 4, "ctx", "text");
            operations.SetDoubleAttribute(channel, FrequencyId, string.Empty, 1e9);
            // `Start` commits the 1e9 frequency. Setting 2e9 afterwards only changes the desired
            // value, so `GetDesiredDoubleAttribute` returns 2e9 while `GetDoubleAttribute` still
            // resolves to 1e9.
            operations.Start();
            operations.SetDoubleAttribute(channel, FrequencyId, string.Empty, 2e9);

            operations.GetBooleanAttribute(channel, 1, "ctx", out var boolean);
            operations.GetDesiredIntegerAttribute(channel, 2, "ctx", out var integer);
            operations.GetLongAttribute(channel, 3, "ctx", out var longValue);
            operations.GetDesiredStringAttribute(channel, 4, "ctx", out var text);
            operations.GetDesiredDoubleAttribute(channel, FrequencyId, string.Empty, out var desired);
            operations.GetDoubleAttribute(channel, FrequencyId, string.Empty, out var resolved);
            Assert.Equal((true, 3, 1L << 40, "text", 2e9, 1e9), (boolean, integer, longValue, text, desired, resolved));

            // `ResetAttribute` clears the user-authored flag, and the string then reads back as
            // empty.
            operations.GetAttributeUserAuthored(channel, 4, "ctx", out var userAuthored);
            operations.ResetAttribute(channel, 4, "ctx");
            operations.GetAttributeUserAuthored(channel, 4, "ctx", out var userAuthoredAfterReset);
            operations.GetStringAttribute(channel, 4, "ctx", out text);
            Assert.Equal((true, false, string.Empty), (userAuthored, userAuthoredAfterReset, text));
        }

        [Fact]
        public void ConfigurationIsExportedPerSourceAndImportedIntoOpenSessions()
        {
            var operations = _host.OpenSession("Dev1");
            operations.SetDoubleAttribute(Channel("Dev1"), FrequencyId, string.Empty, 3e9);

            // Export yields JSON keyed by source name, plus the driver version. Importing an empty
            // string leaves the later 1e9 in place, and importing the export restores 3e9.
            operations.ExportConfiguration(string.Empty, out var configuration, out var driverVersion);
            operations.SetDoubleAttribute(Channel("Dev1"), FrequencyId, string.Empty, 1e9);
            operations.ImportConfiguration(string.Empty);
            operations.GetDesiredDoubleAttribute(Channel("Dev1"), FrequencyId, string.Empty, out var frequency);
            Assert.Equal(("24.0.0", 1e9), (driverVersion, frequency));
            operations.ImportConfiguration(configuration);
            operations.GetDesiredDoubleAttribute(Channel("Dev1"), FrequencyId, string.Empty, out frequency);
            Assert.Equal(3e9, frequency);
            Assert.Equal(new[] { "Dev1" }, JObject.Parse(configuration).Properties().Select(property => property.Name));
        }

        [Fact]
        public void AFailingConfigurationIsDroppedAfterItsErrorReachesTheCaller()
        {
            // The device has no session yet, so the imported configuration stays pending until the
            // first `CreateSessionForSource`.
            _host.AddDevice("Dev1");
            var operations = _host.Factory.CreateDriverOperations(_host.DeviceManager, _host.Notifications, false);
            operations.ImportConfiguration("{\"Dev1\":\"not a configuration\"}");

            // The first creation applies the unusable configuration and throws. Because the
            // configuration is dropped once its error reaches the caller, the second attempt
            // succeeds and the channel is enabled.
            Assert.ThrowsAny<Exception>(() => operations.CreateSessionForSource(Host.Source("Dev1"), SessionType.Simulated));
            operations.CreateSessionForSource(Host.Source("Dev1"), SessionType.Simulated);
            Assert.True(operations.QueryChannelEnabled("Dev1"));
        }

        [Fact]
        public void APendingConfigurationIsAppliedToANewSessionWithItsFirstWaveformSelected()
        {
            // The configuration is exported with "wave" selected and the first operations object
            // is closed, so only the exported text carries the selection over.
            var first = _host.OpenSession("Dev1");
            first.AddNewWaveform("Dev1", "wave", _host.CreateFile(".tdms"));
            first.SetSelectedWaveform("Dev1", "wave");
            first.ExportConfiguration(string.Empty, out var configuration, out _);
            first.Close();

            var second = _host.Factory.CreateDriverOperations(_host.DeviceManager, _host.Notifications, false);
            // Import into a fresh operations object before any session exists. The configuration
            // is applied when the Dev1 session is created, and that is where the selected waveform
            // is restored.
            second.ImportConfiguration(configuration);
            second.CreateSessionForSource(Host.Source("Dev1"), SessionType.Simulated);

            Assert.Equal("wave", second.GetSelectedWaveformOrEmpty("Dev1"));
        }

        [Fact]
        public void EachDeviceGetsOneConfigurationFileAndARenameMovesItsConfiguration()
        {
            var operations = _host.OpenSession("Dev1");
            _host.AddSession(operations, "Dev2", SessionType.Simulated);
            operations.SetDoubleAttribute(Channel("Dev1"), FrequencyId, string.Empty, 4e9);
            // A random prefix keeps this test's files apart from others in the shared temp folder.
            var folder = Path.GetTempPath();
            var prefix = Guid.NewGuid().ToString("N");

            operations.ExportConfigurationFile(folder, prefix);
            var files = Directory.GetFiles(folder, prefix + "*");
            // The files are deleted before the assertions so that a failing assertion does not
            // leave them behind.
            Array.ForEach(files, File.Delete);
            // Each file name minus the prefix and the extension is the device name: prefix +
            // "Dev1.nirfsgconfig" yields "Dev1", one file per open source.
            Assert.Equal(new[] { "Dev1", "Dev2" }, files.Select(file => Path.GetFileName(file).Substring(prefix.Length)).OrderBy(name => name).Select(name => Path.GetFileNameWithoutExtension(name)));
            Assert.All(files, file => Assert.Equal(".nirfsgconfig", Path.GetExtension(file)));

            // Exporting first captures Dev1's 4e9. The rename then carries that configuration to
            // Dev9, so a Dev9 session created afterwards comes up with 4e9.
            operations.ExportConfiguration(string.Empty, out _, out _);
            operations.OnDeviceRenameOrRelink("Dev1", "Dev9");
            _host.AddDevice("Dev9");
            operations.CreateSessionForSource(Host.Source("Dev9"), SessionType.Simulated);
            operations.GetDesiredDoubleAttribute(Channel("Dev9"), FrequencyId, string.Empty, out var frequency);
            Assert.Equal(4e9, frequency);
            // Renaming a source that the operations do not know throws.
            Assert.ThrowsAny<Exception>(() => operations.OnDeviceRenameOrRelink("Unknown", "Dev8"));
        }

        [Fact]
        public void DisabledOutputsAreCommittedOncePerSessionOnValidation()
        {
            var operations = _host.OpenSession("Dev1", SessionType.Hardware);
            var session = Host.SessionOf(operations, "Dev1");
            // The same session is registered under a second name, so the two `OnOutputDisabled`
            // calls below point at a single session.
            Host.ManagerOf(operations).SessionCollection.AddSession("Dev1/alias", SessionType.Hardware, session);
            operations.SetBooleanAttribute(Channel("Dev1"), OutputEnabledId, string.Empty, true);
            operations.Start();
            operations.Stop();
            operations.SetBooleanAttribute(Channel("Dev1"), OutputEnabledId, string.Empty, false);
            operations.OnOutputDisabled("Dev1");
            operations.OnOutputDisabled("Dev1/alias");

            // Until validation the disable is only pending, so the resolved output still reads
            // true. `ValidateConfiguration` commits it and the output reads false.
            operations.GetBooleanAttribute(Channel("Dev1"), OutputEnabledId, string.Empty, out var outputBeforeValidation);
            operations.ValidateConfiguration();
            operations.GetBooleanAttribute(Channel("Dev1"), OutputEnabledId, string.Empty, out var outputAfterValidation);
            Assert.Equal((true, false), (outputBeforeValidation, outputAfterValidation));
        }

        [Fact]
        public void DriverWarningsBecomeNotificationsWithTheirCode()
        {
            var operations = _host.OpenSession("Dev1");
            // A warning raised by the driver operation turns into a single Warning notification
            // with the `DriverWarning` identifier, keeping the code and the message.
            Host.SessionOf(operations, "Dev1").DriverOperation.RaiseWarning(5123, "Clipped.");

            var notification = _host.Notifications.Single();
            Assert.Equal((NotificationKind.Warning, NotificationIdentifier.DriverWarning, 5123, "Clipped."), (notification.Kind, notification.Identifier, notification.Code, notification.Message));
        }
    }
}
