/*
 * Driver-operation strategy used while sessions are still pending. Nearly all operations do
 * nothing; only a monitor-mode change acts, rebuilding debug sessions for the given sources.
 * Channel-enabled queries are answered from those debug sessions.
 */
#nullable enable

using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class WaitingForSessionsDriverOperationsStrategy : IDriverOperationsStrategy
    {
        public void Close(ActiveSessionManager activeSessionManager)
        {
        }

        /// <summary>
        /// Existing sessions are cleared before the instance receives the new source list and debug
        /// sessions are opened for it, so sessions from the previous set do not remain alongside
        /// the new ones.
        /// </summary>
        public void ConfigureMonitorMode(ActiveSessionManager activeSessionManager, IEnumerable<string> activeSources)
        {
            activeSessionManager.ClearAllSessions();
            activeSessionManager.UpdateSourcesInSfpInstance(activeSources);
            activeSessionManager.CreateDebugSessionForActiveSources(activeSources);
        }

        public void CreateSessionForSource(ActiveSessionManager activeSessionManager,
            SourceIdentificationInformation sourceIdInfo, SessionType sessionType, bool comingFromWaitingForSessionsState)
        {
        }

        public void Start(ActiveSessionManager activeSessionManager)
        {
        }

        public void Stop(ActiveSessionManager activeSessionManager)
        {
        }

        /// <summary>
        /// A channel counts as enabled only when a debug-mode session exists for that source.
        /// </summary>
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

        /// <summary>
        /// Returns true for any sources, so a start always follows a monitor-mode change in this
        /// state.
        /// </summary>
        public bool ShouldStartAfterMonitorModeChange(ActiveSessionManager activeSessionManager,
            IEnumerable<string> activeSources)
        {
            return true;
        }
    }
}
