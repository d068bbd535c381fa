using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
	/// <summary>
	/// Driver operations for running the generator on its own. There is no monitor mode, and
	/// session lookups go through the standalone-mode methods of ActiveSessionManager.
	/// </summary>
	internal sealed class StandaloneModeDriverOperationsStrategy : IDriverOperationsStrategy
	{
		/// <summary>
		/// Closes the session while trying to leave the output disabled first.
		/// </summary>
		public void Close(ActiveSessionManager activeSessionManager)
		{
			// The output is disabled and then committed, so the instrument stops generating before
			// its session is released.
			try
			{
				activeSessionManager.DisableOutput();
				activeSessionManager.Commit();
			}
			catch 
			{
				// DisableOutput or Commit methods might throw if session is invalid or for another unknown reason, 
				// such as RFSG device is unavailable due to reservation.
				// We don't want to throw from Close method, because NIDriver is already in an unknown state, either way.
			}
			finally
			{
				// This runs even when disabling or committing fails, so the session is always
				// closed.
				activeSessionManager.Close();
			}
		}

		/// <summary>
		/// Any active sources passed in are ignored.
		/// </summary>
		public void ConfigureMonitorMode(ActiveSessionManager activeSessionManager, IEnumerable<string> activeSources)
		{
			// Monitor mode is not supported when running standalone expert, so we clear all sessions.
			activeSessionManager.ClearAllSessions();
		}

		/// <summary>
		/// The flag is inverted: the session-creation call receives true only when this call did
		/// not come from the waiting-for-sessions state.
		/// </summary>
		public void CreateSessionForSource(ActiveSessionManager activeSessionManager, SourceIdentificationInformation sourceIdInfo, SessionType sessionType, bool comingFromWaitingForSessionsState)
		{
			activeSessionManager.CreateSessionIfNecessaryForStandaloneMode(sourceIdInfo, sessionType, !comingFromWaitingForSessionsState);
		}

		public void Start(ActiveSessionManager activeSessionManager)
		{
			activeSessionManager.Start();
		}

		public void Stop(ActiveSessionManager activeSessionManager)
		{
			activeSessionManager.Stop();
		}

		/// <summary>
		/// A channel counts as enabled exactly when a session exists for that source in standalone
		/// mode.
		/// </summary>
		public bool QueryChannelEnabled(ActiveSessionManager activeSessionManager, string sourceName)
		{
			return activeSessionManager.SessionExistsForSourceInStandaloneMode(sourceName);
		}

		public void Commit(ActiveSessionManager activeSessionManager)
		{
			activeSessionManager.Commit();
		}

		public void Reset(ActiveSessionManager activeSessionManager)
		{
			activeSessionManager.Reset();
		}

		/// <summary>
		/// This always returns true, so a restart follows every monitor mode change, regardless of
		/// the sources.
		/// </summary>
		public bool ShouldStartAfterMonitorModeChange(ActiveSessionManager activeSessionManager, IEnumerable<string> activeSources)
		{
			return true;
		}
	}
}
