// Stand-in for the host framework's core helpers (NationalInstruments.Core), its feature-toggle
// service (NationalInstruments.FeatureToggles) and its debug state machine
// (NationalInstruments.InstrumentFramework.Debug).
using System;
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.Core
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Every exception may be caught but those that leave the process unable to go on.
        /// </summary>
        public static bool ShouldExceptionBeCaught(Exception exception)
        {
            return !(exception is OutOfMemoryException || exception is StackOverflowException
                || exception is System.Threading.ThreadAbortException || exception is AccessViolationException);
        }
    }

    public static class Verifier
    {
        public static void VerifyArgumentIsNotNull(object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }
    }

    public static class EnumerableHelper
    {
        public static void AddRange<T>(ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }

    public static class KeyValuePairExtensions
    {
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }

    /// <summary>
    /// The host's preferences, kept in memory; a preference belongs to an owner (or none).
    /// </summary>
    public static class PreferencesHelper
    {
        private static readonly Dictionary<string, object> _preferences = new Dictionary<string, object>();

        public static T GetPreference<T>(object owner, string name, T defaultValue)
        {
            lock (_preferences)
            {
                return _preferences.TryGetValue(GetKey(owner, name), out var value) ? (T)value : defaultValue;
            }
        }

        public static void SetPreference(object owner, string name, object value)
        {
            lock (_preferences)
            {
                if (value == null)
                {
                    _preferences.Remove(GetKey(owner, name));
                }
                else
                {
                    _preferences[GetKey(owner, name)] = value;
                }
            }
        }

        private static string GetKey(object owner, string name) => owner == null ? name : owner + "." + name;
    }

    public enum NIMessageBoxButton
    {
        YesNo
    }

    public enum NIMessageBoxResult
    {
        Yes,
        No
    }

    /// <summary>
    /// The host's message box is a window; this stand-in shows none and answers No.
    /// </summary>
    public static class NIMessageBox
    {
        public static NIMessageBoxResult Show(string message, string caption, NIMessageBoxButton buttons)
        {
            return NIMessageBoxResult.No;
        }
    }
}

namespace NationalInstruments.FeatureToggles
{
    public enum ExportAttributeMember
    {
        MinimumVersion
    }

    /// <summary>
    /// While the toggle is on, the host reads the given value in place of the export's member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class FeatureToggleReplacesExportValueAttribute : Attribute
    {
        public FeatureToggleReplacesExportValueAttribute(string featureToggle, ExportAttributeMember member, string value)
        {
            FeatureToggle = featureToggle;
            Member = member;
            Value = value;
        }

        public string FeatureToggle { get; }

        public ExportAttributeMember Member { get; }

        public string Value { get; }
    }

    public static class FeatureToggleService
    {
        private static readonly HashSet<string> _enabledToggles = new HashSet<string>();

        public static bool IsEnabled(string featureToggle)
        {
            lock (_enabledToggles)
            {
                return _enabledToggles.Contains(featureToggle);
            }
        }

        public static void SetEnabled(string featureToggle, bool enabled)
        {
            lock (_enabledToggles)
            {
                if (enabled)
                {
                    _enabledToggles.Add(featureToggle);
                }
                else
                {
                    _enabledToggles.Remove(featureToggle);
                }
            }
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Debug
{
    public enum MonitorMode
    {
        Standalone,
        MonitorMode,
        ControlMode
    }

    public enum DebugStatus
    {
        NoController,
        WaitingForSessions,
        Connected
    }

    [Flags]
    public enum MonitorModeExceptionFlags
    {
        NotApplicable = 0,
        SuppressException = 1,
        ChangeMonitorMode = 2,
        ChangeMonitorModeAndSuppress = SuppressException | ChangeMonitorMode
    }

    public sealed class DebugControllerModeNotSupportedException : Exception
    {
    }

    public static class MonitorModeExtensions
    {
        public static bool IsStandaloneMode(this MonitorMode monitorMode, DebugStatus debugStatus) => debugStatus == DebugStatus.NoController;

        public static bool IsWaitingForSessions(this MonitorMode monitorMode, DebugStatus debugStatus) => debugStatus == DebugStatus.WaitingForSessions;

        public static bool IsMonitorMode(this MonitorMode monitorMode, DebugStatus debugStatus) =>
            debugStatus == DebugStatus.Connected && monitorMode == MonitorMode.MonitorMode;

        public static bool IsControlMode(this MonitorMode monitorMode, DebugStatus debugStatus) =>
            debugStatus == DebugStatus.Connected && monitorMode == MonitorMode.ControlMode;
    }

    /// <summary>
    /// Standalone mode has no controller. In monitor or control mode the driver is connected once
    /// it is granted the mode's debugging privilege, and waits for sessions until then.
    /// </summary>
    public sealed class DebugStateMachine
    {
        private readonly IDriverOperations _driverOperations;

        public DebugStateMachine(IDriverOperations driverOperations)
        {
            _driverOperations = driverOperations;
        }

        public MonitorMode MonitorMode { get; private set; } = MonitorMode.Standalone;

        public DebugStatus DebugStatus { get; private set; } = DebugStatus.NoController;

        public void ChangeMonitorMode(MonitorMode monitorMode)
        {
            MonitorMode = monitorMode;
            if (monitorMode == MonitorMode.Standalone)
            {
                DebugStatus = DebugStatus.NoController;
                return;
            }
            DebugStatus = _driverOperations.TryRequestDebuggingPrivilege(monitorMode) ? DebugStatus.Connected : DebugStatus.WaitingForSessions;
        }
    }
}
