/*
 * Drives one simulated session on Dev1 through the driver operations and reads the results back
 * from the driver session those operations hold, found by reflection through Host.SessionOf.
 * Covers software triggers, waveforms loaded from files, burst and marker locations,
 * self-calibration, ports and paths, and de-embedding tables. Files come from the host's temporary
 * files; a path that does not exist is expected to produce a notification rather than an
 * exception.
 */
using System;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RF.Calibration;
using NationalInstruments.InstrumentFramework.RF.Deembedding;
using NationalInstruments.InstrumentFramework.RFSigGen;
using NationalInstruments.ModularInstruments.NIRfsg;
using Xunit;

namespace Tests
{
    public sealed class OperationsTests : IDisposable
    {
        private readonly Host _host = new Host();
        private readonly IDriverOperations _operations;
        /// <summary>
        /// Channel parameters naming Dev1, for the calls that take a channel instead of a device
        /// name.
        /// </summary>
        private readonly BaseChannelParameters _channel = new BaseChannelParameters("Dev1");

        public OperationsTests()
        {
            // Each test starts with Dev1 registered at the default product id and one simulated
            // session open on it.
            _operations = _host.OpenSession("Dev1");
        }

        /// <summary>
        /// Looked up on every use, so it always returns the session that the operations currently
        /// hold.
        /// </summary>
        private NIRfsg Session => Host.SessionOf(_operations, "Dev1");

        public void Dispose() => _host.Dispose();

        [Fact]
        public void SoftwareTriggersReachTheSession()
        {
            // Sent in enum order, so SentTriggers must list the driver trigger names in the same
            // order.
            foreach (var trigger in new[] { SoftwareTriggerType.Start, SoftwareTriggerType.Script0, SoftwareTriggerType.Script1, SoftwareTriggerType.Script2, SoftwareTriggerType.Script3 })
            {
                _operations.ForceTrigger(Host.Source("Dev1"), trigger);
            }
            // A value past the last trigger type throws and is not recorded, so exactly five names
            // remain.
            Assert.Throws<ArgumentOutOfRangeException>(() => _operations.ForceTrigger(Host.Source("Dev1"), (SoftwareTriggerType)5));

            Assert.Equal(new[] { "StartTrigger", "ScriptTrigger0", "ScriptTrigger1", "ScriptTrigger2", "ScriptTrigger3" }, Session.Triggers.SentTriggers);
        }

        [Fact]
        public void AWaveformAddedFromAFileIsSelectedAndAMissingFileIsAWarning()
        {
            var file = _host.CreateFile(".tdms");
            _operations.AddNewWaveform("Dev1", "wave", file);
            // The missing file is not added: only "wave" is listed, and exactly one warning
            // notification is raised.
            _operations.AddNewWaveform("Dev1", "other", "/missing.tdms");

            Assert.Equal("wave", _operations.GetSelectedWaveformOrEmpty("Dev1"));
            Assert.Equal(new[] { "wave" }, _operations.GetWaveformNames("Dev1"));
            Assert.Equal(file, _operations.GetFilePathOrEmpty("Dev1", "wave"));
            var warning = _host.Notifications.Single();
            Assert.Equal(NotificationIdentifier.IlwaveWarning, warning.Identifier);
            Assert.StartsWith("The waveform could not be read from the file and downloaded.", warning.Message);

            // Clearing returns true once and false the second time, because the waveform is gone;
            // the selection becomes empty.
            Assert.True(_operations.TryClearWaveform("Dev1", "wave"));
            Assert.False(_operations.TryClearWaveform("Dev1", "wave"));
            Assert.Equal(string.Empty, _operations.GetSelectedWaveformOrEmpty("Dev1"));
            Assert.Empty(_operations.GetWaveformNames("Dev1"));
        }

        [Fact]
        public void BurstAndMarkerLocationsComeBackOnlyWhenUserAuthored()
        {
            _operations.AddNewWaveform("Dev1", "wave", _host.CreateFile(".tdms"));
            // Nothing has been set yet, so an empty list comes back.
            Assert.Empty(_operations.GetWaveformBurstStartLocations(_channel, "wave"));
            // Set directly on the session's waveform, bypassing the operations.
            Session.Arb.Waveforms["wave"].SetWaveformBurstStartLocations(new[] { 0.0, 100.0 });
            Session.Arb.Waveforms["wave"].SetWaveformBurstStopLocations(new[] { 50.0 });
            // Marker event 1 gets one location; marker 2 is never set and reads as empty.
            _operations.SetMarkerEventLocations("Dev1", "wave", new[] { 10.0 }, 1);

            Assert.Equal(new[] { 0.0, 100.0 }, _operations.GetWaveformBurstStartLocations(_channel, "wave"));
            Assert.Equal(new[] { 50.0 }, _operations.GetWaveformBurstStopLocations(_channel, "wave"));
            Assert.Equal(new[] { 10.0 }, _operations.GetMarkerEventLocations(_channel, "wave", 1));
            Assert.Empty(_operations.GetMarkerEventLocations(_channel, "wave", 2));
            // An empty waveform name gives empty lists instead of throwing.
            Assert.Empty(_operations.GetMarkerEventLocations(_channel, string.Empty, 1));
            Assert.Empty(_operations.GetWaveformBurstStopLocations(_channel, string.Empty));
            // The no-selection marker gives an empty file path.
            Assert.Equal(string.Empty, _operations.GetFilePathOrEmpty("Dev1", WaveformConfigurationUtility.NoWaveformSelected));
        }

        [Fact]
        public void SelfCalibrationRunsFullOrOverARangeOmittingTheMappedSteps()
        {
            var stepsToOmit = new SelfCalStepsToOmitParameters { ImageSuppression = true, LOSelfCalSupported = true };
            // Full self-calibration ignores the steps to omit; the session records that nothing
            // was omitted.
            _operations.SelfCalibrate("Dev1", stepsToOmit);
            Assert.Null(Session.Calibration.Self.LastStepsOmitted);

            // Range calibration turns the two flags into two driver steps in one flags value, and
            // records the range as minimum frequency, maximum frequency, minimum power, maximum
            // power.
            _operations.SelfCalibrateRange("Dev1", stepsToOmit, new SelfCalRangeParameters { MinimumFrequency = 1e9, MaximumFrequency = 2e9, MinimumPowerLevel = -20, MaximumPowerLevel = 0 });

            Assert.Equal(RfsgSelfCalibrationSteps.RfAlignment | RfsgSelfCalibrationSteps.LocalOscillatorAlignment, Session.Calibration.Self.LastStepsOmitted);
            Assert.Equal(new[] { 1e9, 2e9, -20, 0 }, Session.Calibration.Self.LastRange);
        }

        [Fact]
        public void PortsAndPathsAreReadFromTheirListsAndThePortIsSelected()
        {
            // No port list is set yet, so the list is empty.
            _operations.GetAvailablePorts("Dev1", true, out var ports);
            Assert.Empty(ports);
            // Port and path lists are written as comma-separated strings under raw attribute ids;
            // the getters then return them split into separate names.
            _operations.SetStringAttribute(_channel, 1150249, string.Empty, "if0,rf0");
            _operations.SetStringAttribute(_channel, 1150312, string.Empty, "direct,loopback");
            _operations.SetSelectedPort("Dev1", "rf0");

            _operations.GetAvailablePorts("Dev1", false, out ports);
            _operations.GetAvailablePaths("Dev1", true, out var paths);
            // Both the desired and the resolved selected port read back as rf0.
            _operations.GetSelectedPort("Dev1", true, out var desiredPort);
            _operations.GetSelectedPort("Dev1", false, out var resolvedPort);
            Assert.Equal(new[] { "if0", "rf0" }, ports);
            Assert.Equal(new[] { "direct", "loopback" }, paths);
            Assert.Equal(("rf0", "rf0"), (desiredPort, resolvedPort));
        }

        [Fact]
        public void ADeembeddingTableIsLoadedInterpolatedAndSelected()
        {
            // Creates the table from a temporary S2P file, with linear interpolation in watts.
            var parameters = new DeembeddingParameters
            {
                Port = "rf0", TableName = "cable", S2pFilePath = _host.CreateFile(".s2p"),
                InterpolationType = InterpolationType.Linear, LinearInterpolationFormat = LinearInterpolationFormat.MagnitudeInWatts
            };
            _operations.LoadDeembeddingTableFromFile(parameters, "Dev1");
            var tables = Session.Deembedding["rf0"].Tables;
            // The session stores interpolation as text: linear includes its format, while the
            // other types store only their name.
            Assert.Equal("Linear MagnitudeInWatts", tables["cable"]);
            Assert.Equal("cable", _operations.GetDeembeddingSelectedTable("Dev1", "rf0", true));

            parameters.InterpolationType = InterpolationType.Spline;
            _operations.ConfigureDeembeddingInterpolation(parameters, "Dev1");
            Assert.Equal("Spline", tables["cable"]);
            parameters.InterpolationType = InterpolationType.Nearest;
            _operations.ConfigureDeembeddingInterpolation(parameters, "Dev1");
            Assert.Equal("Nearest", tables["cable"]);
            Assert.Equal(new[] { "cable" }, _operations.GetDeembeddingTableNames("Dev1", "rf0", false));

            // A load from a missing file raises a single notification and leaves the table already
            // selected in place.
            parameters.TableName = "missing";
            parameters.S2pFilePath = "/missing.s2p";
            _operations.LoadDeembeddingTableFromFile(parameters, "Dev1");
            Assert.StartsWith("The de-embedding table could not be loaded from the S2P file.", _host.Notifications.Single().Message);
            Assert.Equal("cable", _operations.GetDeembeddingSelectedTable("Dev1", "rf0", false));
        }

        [Fact]
        public void DeembeddingTypeAndTableOfAnInvalidPortUseTheDefaultPort()
        {
            // Null, empty and whitespace ports all act as one default port, kept separate from
            // rf0, so rf0 reads no selected table.
            _operations.SetDeembeddingType("Dev1", "rf0", DeembeddingType.CustomTable);
            _operations.SetDeembeddingType("Dev1", null, DeembeddingType.Measured);
            _operations.SetDeembeddingSelectedTable("Dev1", " ", "fixture");

            Assert.Equal(DeembeddingType.CustomTable, _operations.GetDeembeddingType("Dev1", "rf0", true));
            Assert.Equal(DeembeddingType.Measured, _operations.GetDeembeddingType("Dev1", string.Empty, false));
            Assert.Equal("fixture", _operations.GetDeembeddingSelectedTable("Dev1", null, false));
            Assert.Equal(string.Empty, _operations.GetDeembeddingSelectedTable("Dev1", "rf0", false));
        }
    }
}
