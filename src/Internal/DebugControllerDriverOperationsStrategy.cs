/*
 * Implements the driver-operations strategy used while the debug controller owns the sessions,
 * handing most calls straight to ActiveSessionManager. Entering monitor mode checks the sessions
 * of the active sources for streaming or an active configuration list. If either is found, the
 * user is asked on the UI thread. On Yes, generating sessions are aborted, the features are turned
 * off and RF output is disabled; any other answer throws DebugControllerModeNotSupportedException.
 * Close does nothing here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.ModularInstruments.NIRfsg;

using Strings = NationalInstruments.InstrumentFramework.JallaTra.Strings;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    using NIRfsg = NationalInstruments.ModularInstruments.NIRfsg.NIRfsg;

    internal sealed class DebugControllerDriverOperationsStrategy : IDriverOperationsStrategy
    {
        private const int StreamingEnabledAttributeID = 1150045;

        private const int ConfigurationListNameAttributeID = 1150096;

        public void Close(ActiveSessionManager activeSessionManager)
        {
        }

        /// <summary>
        /// Only the user's refusal escapes. Other exceptions that
        /// ExceptionHelper.ShouldExceptionBeCaught accepts are dropped, so a failure while checking
        /// or changing attributes does not stop the mode change; exceptions the filter rejects
        /// still propagate.
        /// </summary>
        public void ConfigureMonitorMode(ActiveSessionManager activeSessionManager, IEnumerable<string> activeSources)
        {
            try
            {
                CheckForUnsupportedFeatures(activeSessionManager, activeSources);
            }
            catch (DebugControllerModeNotSupportedException)
            {
                // This clause comes first so the refusal is rethrown, and the general clause
                // below, if its filter matched, cannot swallow it.
                throw;
            }
            catch (Exception exception) when (ExceptionHelper.ShouldExceptionBeCaught(exception))
            {
                // Ignore any other exceptions and continuing.
            }
        }

        /// <summary>
        /// Returns early when a session with this source and type already exists, so no second
        /// session is created; otherwise a debug session is created for this one source.
        /// </summary>
        public void CreateSessionForSource(ActiveSessionManager activeSessionManager, SourceIdentificationInformation sourceIdInfo, SessionType sessionType, bool comingFromWaitingForSessionsState)
        {
            if (activeSessionManager.SessionCollectionContainsSessionWithSourceAndType(sourceIdInfo, sessionType))
            {
                return;
            }

            activeSessionManager.CreateDebugSessionForActiveSources(new[] { sourceIdInfo.Source });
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
        /// A channel counts as enabled exactly when a debug-mode session exists for the source.
        /// </summary>
        public bool QueryChannelEnabled(ActiveSessionManager activeSessionManager, string sourceName)
        {
            return activeSessionManager.SessionExistsForSourceInDebugMode(sourceName);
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
        /// Returns true whatever the arguments are.
        /// </summary>
        public bool ShouldStartAfterMonitorModeChange(ActiveSessionManager activeSessionManager, IEnumerable<string> activeSources)
        {
            return true;
        }

        /// <summary>
        /// Checks for the unsupported features.
        /// </summary>
        /// <param name="activeSessionManager">The active session manager.</param>
        /// <param name="activeSources">The active sources.</param>
        private static void CheckForUnsupportedFeatures(ActiveSessionManager activeSessionManager, IEnumerable<string> activeSources)
        {
            // The checker takes its set of sessions now, and each AddFeature reads the attribute
            // at once, so the prompt reflects the settings at this moment.
            var unsupportedFeatureChecker = new UnsupportedFeatureChecker(activeSessionManager, activeSources);

            unsupportedFeatureChecker.AddFeature(
                Strings.StreamingEnabledFeature,
                session =>
                {
                    // Reads the streaming-enabled attribute on the channel named by
                    // Constants.ChannelName.
                    session.Utility.GetDesiredAttributeBool(Constants.ChannelName, StreamingEnabledAttributeID, out Boolean enabled);

                    return enabled;
                },
                session =>
                {
                    // Turning streaming off here makes the predicate above false.
                    session.Arb.DataTransfer.Streaming.StreamingEnabled = false;
                });

            unsupportedFeatureChecker.AddFeature(
                Strings.ConfigurationListFeature,
                session =>
                {
                    // A configuration list counts as in use when its name is neither null nor
                    // empty.
                    session.Utility.GetDesiredAttributeString(Constants.ChannelName, ConfigurationListNameAttributeID, out String value);

                    return !String.IsNullOrEmpty(value);
                },
                session =>
                {
                    // Clearing the active list to an empty string makes the predicate above false.
                    session.BasicConfigurationList.ActiveList = String.Empty;
                });

            unsupportedFeatureChecker.PromptAndDisableUnsupportedFeaturesIfAny();
        }

        /// <summary>
        /// This class is a helper for prompting the user when entering debug mode if the session is using any unsupported features.
        /// </summary>
        private sealed class UnsupportedFeatureChecker
        {
            /// <summary>
            /// A set, so a session reached through several sources is checked and changed once, as
            /// judged by the set's equality.
            /// </summary>
            private readonly HashSet<NIRfsg> _sessions;

            private readonly List<UnsupportedFeature> _unsupportedFeatures = new List<UnsupportedFeature>();

            /// <summary>
            /// Initializes a new instance of the <see cref="UnsupportedFeatureChecker"/> class.
            /// </summary>
            /// <param name="activeSessionManager">The active session manager.</param>
            /// <param name="activeSources">The active sources.</param>
            public UnsupportedFeatureChecker(ActiveSessionManager activeSessionManager, IEnumerable<string> activeSources)
            {
                // Sources that have no session, where the lookup gives null, are left out.
                _sessions = activeSources.Select(source => activeSessionManager.GetSessionForSource(source)).Where(session => session != null).ToHashSet();
            }

            /// <summary>
            /// Adds a feature to monitor.
            /// </summary>
            public void AddFeature(string label, Predicate<NIRfsg> isEnabled, Action<NIRfsg> disable)
            {
                // The predicate runs inside UnsupportedFeature's constructor, so which sessions
                // have the feature is fixed when the feature is added.
                var unsupportedFeature = new UnsupportedFeature(label, _sessions, isEnabled, disable);

                _unsupportedFeatures.Add(unsupportedFeature);
            }

            /// <summary>
            /// Prompts (if any unsupported features exist) and disables the unsupported features.
            /// </summary>
            public void PromptAndDisableUnsupportedFeaturesIfAny()
            {
                // When no feature is enabled on any session, nothing is shown and nothing is
                // changed.
                if (_unsupportedFeatures.Any(feature => feature.IsEnabled))
                {
                    // Prompt comes before Disable, so a refusal throws before any session is
                    // touched.
                    Prompt();

                    Disable();
                }
            }

            /// <summary>
            /// Prompts the user with the unsupported features, throwing an exception if the user cancels.
            /// </summary>
            /// <exception cref="DebugControllerModeNotSupportedException">thrown if the user indicates they want to abort debug mode due to the unsupported features.
            /// </exception>
            private void Prompt()
            {
                // Starts as No, so only an explicit Yes counts as consent.
                var result = NIMessageBoxResult.No;

                // Labels of enabled features only, joined one per line into the prompt text.
                var unsupportedFeature = _unsupportedFeatures.Where(feature => feature.IsEnabled).Select(feature => feature.Label);

                var prompt = String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.CannotTakeControlWithUnsupportedFeaturesPrompt, String.Join(Environment.NewLine, unsupportedFeature));

                // Dispatcher.Invoke runs the message box on the WPF application's UI thread and
                // blocks this thread until the user answers; the lambda writes the answer into
                // result.
                Application.Current.Dispatcher.Invoke(() => result = NIMessageBox.Show(prompt, String.Empty, NIMessageBoxButton.YesNo));

                if (result != NIMessageBoxResult.Yes)
                {
                    throw new DebugControllerModeNotSupportedException();
                }
            }

            /// <summary>
            /// Aborts every generating session involved so the changes below can be safely applied,
            /// then disables the unsupported features and turns off the RF output.
            /// </summary>
            private void Disable()
            {
                // Union of the sessions of all enabled features, without duplicates. For example,
                // a session with both streaming and a configuration list appears once, so it is
                // aborted and has its output disabled once.
                var sessions = _unsupportedFeatures.SelectMany(feature => feature.EnabledSessions).ToHashSet();

                foreach (var session in sessions)
                {
                    // Only sessions whose generation is reported as in progress are aborted.
                    if (session.CheckGenerationStatus() == RfsgGenerationStatus.InProgress)
                    {
                        session.Abort();
                    }
                }

                // Features are disabled only after every abort above has run.
                foreach (var feature in _unsupportedFeatures)
                {
                    feature.Disable();
                }

                foreach (var session in sessions)
                {
                    // RF output is turned off only for sessions that had at least one unsupported
                    // feature.
                    session.RF.OutputEnabled = false;
                }
            }

            /// <summary>
            /// Encapsulates the interactions with a feature that is not supported when in debug.
            /// </summary>
            private sealed class UnsupportedFeature
            {
                private readonly Action<NIRfsg> _disable;

                /// <summary>
                /// ToList runs the predicate once per session, here, so EnabledSessions is a fixed
                /// list.
                /// </summary>
                public UnsupportedFeature(string label, IReadOnlyCollection<NIRfsg> sessions, Predicate<NIRfsg> isEnabled, Action<NIRfsg> disable)
                {
                    Label = label;

                    EnabledSessions = sessions.Where(session => isEnabled(session)).ToList();

                    _disable = disable;
                }

                public string Label { get; }

                public IReadOnlyCollection<NIRfsg> EnabledSessions { get; }

                /// <summary>
                /// True when at least one session had the feature when this object was built.
                /// </summary>
                public bool IsEnabled => EnabledSessions.Any();

                /// <summary>
                /// Calls the disable action only for sessions that had the feature enabled.
                /// </summary>
                public void Disable()
                {
                    foreach (var session in EnabledSessions)
                    {
                        _disable(session);
                    }
                }
            }
        }
    }
}
