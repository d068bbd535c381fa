/*
 * Declares the driver operations a session strategy carries out. Each operation is handed the
 * ActiveSessionManager whose sessions it acts on, so callers can swap how sessions are created,
 * started, stopped, committed, reset and closed.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal interface IDriverOperationsStrategy
    {
        void CreateSessionForSource(ActiveSessionManager activeSessionManager, SourceIdentificationInformation sourceIdInfo, SessionType sessionType, bool comingFromWaitingForSessionsState);

        void Start(ActiveSessionManager activeSessionManager);

        void Stop(ActiveSessionManager activeSessionManager);

        void ConfigureMonitorMode(ActiveSessionManager activeSessionManager, IEnumerable<string> activeSources);

        void Close(ActiveSessionManager activeSessionManager);

        bool QueryChannelEnabled(ActiveSessionManager activeSessionManager, string sourceName);

        void Commit(ActiveSessionManager activeSessionManager);

        void Reset(ActiveSessionManager activeSessionManager);

        /// <summary>
        /// Answers whether a start should follow a monitor-mode change for the given active
        /// sources.
        /// </summary>
        bool ShouldStartAfterMonitorModeChange(ActiveSessionManager activeSessionManager, IEnumerable<string> activeSources);
    }
}
