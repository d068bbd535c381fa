/*
 * Exercises the monitor, control and standalone modes of the driver operations against a device
 * that another program already holds. Each test gets a freshly named device, an outside session
 * opened on it under its own client name, and an operations object that starts with no session.
 * ConfigureMonitorMode attaches the operations to that device, and QueryMonitorMode reports the
 * mode and debug status reached.
 */
using System;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.RFSigGen;
using NationalInstruments.ModularInstruments.NIRfsg;
using NationalInstruments.ModularInstruments.NIRfsg.Restricted;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Another program's session on a device is one the test opens on the driver stand-in.
    /// </summary>
    public sealed class MonitorModeTests : IDisposable
    {
        private readonly Host _host = new Host();
        /// <summary>
        /// A random suffix of eight hex digits gives each test a device name that no earlier
        /// session has used.
        /// </summary>
        private readonly string _device = "PXI" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly NIRfsg _otherProgramSession;
        private readonly IDriverOperations _operations;

        public MonitorModeTests()
        {
            _host.AddDevice(_device);
            // Opened after the device is registered, under a separate client name given in the
            // driver setup string.
            _otherProgramSession = new NIRfsg(_device, false, false, "DriverSetup=SessionClientName:Other program");
            _operations = _host.Factory.CreateDriverOperations(_host.DeviceManager, _host.Notifications, false);
        }

        private string[] Sources => new[] { _device };

        public void Dispose()
        {
            // Teardown order: the operations close first, then the outside session, then the host.
            _operations.Close();
            _otherProgramSession.Dispose();
            _host.Dispose();
        }

        /// <summary>
        /// QueryMonitorMode overwrites the passed mode through ref, so the tuple holds the mode
        /// actually reached, not the one requested, together with the debug status.
        /// </summary>
        private (MonitorMode, DebugStatus) EnterMode(MonitorMode monitorMode)
        {
            _operations.ConfigureMonitorMode(monitorMode, Sources);
            _operations.QueryMonitorMode(ref monitorMode, out var debugStatus);
            return (monitorMode, debugStatus);
        }

        [Fact]
        public void ASourceHeldElsewhereIsMonitoredThroughADebugSessionThatNeitherStartsNorStopsIt()
        {
            _otherProgramSession.Initiate();
            _operations.ConfigureMonitorMode(MonitorMode.MonitorMode, Sources);
            // Right after configuring, the status is WaitingForSessions; the query that follows
            // reports Connected.
            Assert.Equal(DebugStatus.WaitingForSessions, _operations.DebugStatus);
            Assert.True(_operations.QueryChannelEnabled(_device));

            Assert.Equal((MonitorMode.MonitorMode, DebugStatus.Connected), EnterMode(MonitorMode.MonitorMode));
            // In monitor mode, Stop must leave the other program still generating.
            _operations.Stop();
            Assert.Equal(RfsgGenerationStatus.InProgress, _otherProgramSession.CheckGenerationStatus());
            // Monitoring alone reports no device state change and still counts the source as
            // having active sessions.
            Assert.True(_operations.ShouldStartAfterMonitorModeChange(Sources));
            Assert.True(_operations.QueryChannelEnabled(_device));
            Assert.True(_operations.HasActiveSessions(Sources));
            Assert.False(_operations.DeviceStateChanged());
        }

        [Fact]
        public void ControlModeObtainsThePrivilegeAndRestartsGeneration()
        {
            // Control mode is entered from monitor mode.
            EnterMode(MonitorMode.MonitorMode);
            Assert.Equal((MonitorMode.ControlMode, DebugStatus.Connected), EnterMode(MonitorMode.ControlMode));
            // The session the operations hold must now have the DebugWithDriverChanges privilege.
            Host.SessionOf(_operations, _device).DriverDebug.GetPrivilegeLevel(out var privilegeLevel);
            Assert.Equal(PrivilegeLevel.DebugWithDriverChanges, privilegeLevel);
            Assert.False(_operations.DeviceStateChanged());

            // In control mode, Stop does halt the other program's generation, and Start resumes
            // it.
            _operations.Stop();
            Assert.Equal(RfsgGenerationStatus.Idle, _otherProgramSession.CheckGenerationStatus());
            Assert.True(_operations.ShouldStartAfterMonitorModeChange(Sources));
            _operations.Start();
            Assert.Equal(RfsgGenerationStatus.InProgress, _otherProgramSession.CheckGenerationStatus());
        }

        [Fact]
        public void InControlModeALaterSourceThatLostThePrivilegeChangesTheDeviceState()
        {
            // The second device needs its own outside session, which the using block closes at the
            // end.
            var secondDevice = _device + "B";
            _host.AddDevice(secondDevice);
            using (new NIRfsg(secondDevice, false, false, "DriverSetup=SessionClientName:Other program"))
            {
                var sources = new[] { _device, secondDevice };
                _operations.ConfigureMonitorMode(MonitorMode.MonitorMode, sources);
                // Control mode gives both sources the privilege, so no change is reported yet.
                _operations.ConfigureMonitorMode(MonitorMode.ControlMode, sources);
                Assert.False(_operations.DeviceStateChanged());

                // Dropping the second source's privilege to DebugOnly must be reported as a device
                // state change.
                Host.SessionOf(_operations, secondDevice).DriverDebug.RequestPrivilege(PrivilegeLevel.DebugOnly);
                Assert.True(_operations.DeviceStateChanged());
            }
        }

        [Fact]
        public void WhenTheOtherProgramClosesItsSessionTheDeviceStateChangesOnce()
        {
            EnterMode(MonitorMode.MonitorMode);
            // Closing the outside session ends the session that the operations were monitoring.
            _otherProgramSession.Dispose();

            Assert.False(_operations.QueryChannelEnabled(_device));
            // The change is reported once, and the next call returns false.
            Assert.True(_operations.DeviceStateChanged());
            Assert.False(_operations.DeviceStateChanged());
            Assert.False(_operations.HasActiveSessions(Sources));
        }

        [Fact]
        public void BackInStandaloneModeSessionsAreCreatedAgainAndOnlyHardwareOnesCountAsActive()
        {
            EnterMode(MonitorMode.ControlMode);
            _otherProgramSession.Dispose();
            // With the outside session gone, standalone mode reports NoController, and no
            // debugging privilege can be requested.
            Assert.Equal((MonitorMode.Standalone, DebugStatus.NoController), EnterMode(MonitorMode.Standalone));
            Assert.False(_operations.QueryChannelEnabled(_device));
            Assert.False(_operations.TryRequestDebuggingPrivilege(MonitorMode.MonitorMode));

            // A simulated session enables the channel but is not counted as active; only the
            // hardware session is.
            _operations.CreateSessionForSource(Host.Source(_device), SessionType.Simulated);
            Assert.True(_operations.QueryChannelEnabled(_device));
            Assert.False(_operations.HasActiveSessions(Sources));
            _operations.CreateSessionForSource(Host.Source(_device), SessionType.Hardware);
            Assert.True(_operations.HasActiveSessions(Sources));
            Assert.True(_operations.ShouldStartAfterMonitorModeChange(Sources));
        }

        [Fact]
        public void EnteringControlWithStreamingOnPromptsThroughWpfWhichFailsUnderMonoAndIsIgnored()
        {
            // Streaming and RF output are switched on in the outside session before the operations
            // attach.
            _otherProgramSession.Arb.DataTransfer.Streaming.StreamingEnabled = true;
            _otherProgramSession.RF.OutputEnabled = true;
            EnterMode(MonitorMode.MonitorMode);

            // Control mode is still reached, and neither setting is turned off by entering it.
            Assert.Equal((MonitorMode.ControlMode, DebugStatus.Connected), EnterMode(MonitorMode.ControlMode));

            Assert.True(_otherProgramSession.Arb.DataTransfer.Streaming.StreamingEnabled);
            Assert.True(_otherProgramSession.RF.OutputEnabled);
            _operations.Start();
            Assert.Equal(RfsgGenerationStatus.InProgress, _otherProgramSession.CheckGenerationStatus());
        }
    }
}
