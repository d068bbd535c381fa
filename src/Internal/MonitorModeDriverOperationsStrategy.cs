/*
 * Implements the driver operations for monitor mode, where six of the operations do nothing.
 * Configuring monitor mode drops all sessions, records the active sources and opens debug sessions
 * for them. Whether a channel is enabled is answered by whether such a debug session exists. After
 * a monitor mode change, generation should restart if any active source's session reports
 * generation in progress.
 */
using NationalInstruments.InstrumentFramework.NIRfsg.Internal;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class MonitorModeDriverOperationsStrategy : IDriverOperationsStrategy
    {
        public void Close(ActiveSessionManager activeSessionManager)
        {
        }

        public void ConfigureMonitorMode(ActiveSessionManager activeSessionManager, IEnumerable<string> activeSources)
        {
            // All three calls use the same activeSources list. Clearing comes first so the debug
            // sessions created afterward are not removed by it.
            activeSessionManager.ClearAllSessions();
            activeSessionManager.UpdateSourcesInSfpInstance(activeSources);
            activeSessionManager.CreateDebugSessionForActiveSources(activeSources);
        }

        public void CreateSessionForSource(ActiveSessionManager activeSessionManager,
                            SourceIdentificationInformation sourceIdInfo,
                            SessionType sessionType,
                            bool comingFromWaitingForSessionsState)
        {
        }

        public void Start(ActiveSessionManager activeSessionManager)
        {
        }

        public void Stop(ActiveSessionManager activeSessionManager)
        {
        }

        public bool QueryChannelEnabled(ActiveSessionManager activeSessionManager, string sourceName)
        {
            return activeSessionManager.SessionExistsForSourceInDebugMode(sourceName);
        }

        public void Commit(ActiveSessionManager activeSessionManager)
        {
        }

        public void Reset(ActiveSessionManager activeSessionManager)
        {
        }

        public bool ShouldStartAfterMonitorModeChange(ActiveSessionManager activeSessionManager, IEnumerable<string> activeSources)
        {
            // Any returns false for an empty list and stops at the first source whose status is
            // InProgress. For example, with sources a and b, if a is in progress, b's status is
            // never queried.
            return activeSources.Any(source => activeSessionManager.GetSessionForSource(source).CheckGenerationStatus() == ModularInstruments.NIRfsg.RfsgGenerationStatus.InProgress);
        }
    }
}
