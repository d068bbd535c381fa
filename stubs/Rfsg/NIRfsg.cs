// Stand-in for the RFSG .NET driver session (NationalInstruments.ModularInstruments.NIRfsg.NIRfsg).
// A plain stand-in for a device: no signal is computed. It keeps one attribute store per session,
// keyed by context and attribute id, with the desired value, who set it and the value committed
// last, shared with the debug sessions that watch it; generation status, waveforms, de-embedding
// tables and configurations live beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NationalInstruments.ModularInstruments.NIRfsg.Restricted;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.ModularInstruments.NIRfsg
{
    public sealed class RfsgException : Exception
    {
        public const int BitfileNotFound = -63101;
        public const int FileNotFound = -1074118400;
        public const int NameNotFound = -1074118401;
        public const int InvalidSession = -1074118402;
        public const int NoSessionToDebug = -1074118403;
        public const int PrivilegeNotGranted = -1074118404;
        public const int GenerationInProgress = -1074118405;

        public RfsgException(int code, string message) : base($"Error {code}: {message}")
        {
            HResult = code;
        }
    }

    public sealed class NIRfsg : IDisposable
    {
        public const string DriverVersion = "24.0.0";

        internal const int FrequencyId = 1250001;
        internal const int OutputEnabledId = 1250004;
        internal const int PowerLevelTypeId = 1150043;
        internal const int SelectedPortsId = 1150241;
        internal const int DeembeddingSelectedTableId = 1150253;
        internal const int DeembeddingTypeId = 1150252;
        internal const int StreamingEnabledId = 1150045;
        internal const int ConfigurationListNameId = 1150096;
        internal const int BurstStartLocationsId = 1150267;
        internal const int BurstStopLocationsId = 1150268;
        internal const int MarkerEventLocationsId = 1150269;

        // The exported-terminal attributes, which a reset that omits routes keeps.
        private static readonly HashSet<int> _routeAttributeIds = new HashSet<int> { 1150003, 1150053, 1150064, 1150309 };

        // The sessions this process holds open on a resource, whose device a debug session watches.
        private static readonly List<NIRfsg> _openSessions = new List<NIRfsg>();

        private readonly DeviceState _device;
        private readonly string _registryToken;
        private bool _closed;

        /// <summary>
        /// Opens a simulated session ("Simulate=1") or one on the resource. A DriverSetup entry
        /// "Bitfile" names a custom bitfile that must exist, and "DebugSession" opens a debug
        /// session, which needs another session open on the resource.
        /// </summary>
        public NIRfsg(string resourceName, bool idQuery, bool reset, string optionString)
        {
            // The idQuery and reset arguments are ignored in this stub, whereas the driver queries
            // the instrument's identity when idQuery is true and resets the device when reset is
            // true.
            ResourceName = resourceName;
            var setup = ParseOptionString(optionString, out var isSimulated);
            DriverSetup = setup;
            IsDebugSession = setup.ContainsKey("DebugSession");
            if (setup.TryGetValue("Bitfile", out var bitfile) && !File.Exists(bitfile))
            {
                throw new RfsgException(RfsgException.BitfileNotFound, $"The bitfile {bitfile} could not be loaded.");
            }
            if (IsDebugSession && !OpenSessionsRegistry.HasOpenSession(resourceName))
            {
                throw new RfsgException(RfsgException.NoSessionToDebug, $"No session is open on {resourceName} to debug.");
            }
            lock (_openSessions)
            {
                _device = IsDebugSession ? _openSessions.FirstOrDefault(session => session.ResourceName == resourceName)?._device ?? new DeviceState() : new DeviceState();
                if (!isSimulated && !IsDebugSession)
                {
                    setup.TryGetValue("SessionClientName", out var clientName);
                    _registryToken = OpenSessionsRegistry.Add(resourceName, clientName ?? string.Empty);
                    _openSessions.Add(this);
                }
            }
            RF = new RfsgRF(this);
            Utility = new RfsgUtility(this);
            Arb = new RfsgArb(this);
            Triggers = new RfsgTriggers(this);
            DriverDebug = new RfsgDriverDebug(this);
            Calibration = new RfsgCalibration(this);
            SignalPath = new RfsgSignalPath(this);
            Deembedding = new RfsgDeembedding(this);
            BasicConfigurationList = new RfsgBasicConfigurationList(this);
        }

        public string ResourceName { get; }

        public bool IsDebugSession { get; }

        /// <summary>
        /// The DriverSetup entries of the option string the session was opened with.
        /// </summary>
        internal IReadOnlyDictionary<string, string> DriverSetup { get; }

        public RfsgRF RF { get; }

        public RfsgUtility Utility { get; }

        public RfsgArb Arb { get; }

        public RfsgTriggers Triggers { get; }

        public RfsgDriverDebug DriverDebug { get; }

        public RfsgCalibration Calibration { get; }

        public RfsgSignalPath SignalPath { get; }

        public RfsgDeembedding Deembedding { get; }

        public RfsgBasicConfigurationList BasicConfigurationList { get; }

        public RfsgDriverOperation DriverOperation { get; } = new RfsgDriverOperation();

        /// <summary>
        /// In this stub the status changes only through Initiate, Abort and a reset, so a
        /// generation never ends by itself; the driver reports a finite generation as complete once
        /// it finishes.
        /// </summary>
        public RfsgGenerationStatus CheckGenerationStatus()
        {
            CheckOpen();
            return _device.GenerationStatus;
        }

        public void Initiate()
        {
            if (CheckGenerationStatus() == RfsgGenerationStatus.InProgress)
            {
                throw new RfsgException(RfsgException.GenerationInProgress, "Generation is already in progress.");
            }
            Utility.Commit();
            _device.GenerationStatus = RfsgGenerationStatus.InProgress;
        }

        public void Abort()
        {
            CheckCanChangeDevice();
            _device.GenerationStatus = RfsgGenerationStatus.Idle;
        }

        public void Close()
        {
            if (!_closed)
            {
                _closed = true;
                if (_registryToken != null)
                {
                    OpenSessionsRegistry.Remove(_registryToken);
                    lock (_openSessions)
                    {
                        _openSessions.Remove(this);
                    }
                }
            }
        }

        public void Dispose() => Close();

        internal void CheckOpen()
        {
            if (_closed)
            {
                throw new RfsgException(RfsgException.InvalidSession, "The session is closed.");
            }
        }

        /// <summary>
        /// A debug session changes the device only with the privilege to debug with driver changes.
        /// </summary>
        internal void CheckCanChangeDevice()
        {
            CheckOpen();
            if (IsDebugSession && DriverDebug.PrivilegeLevel != PrivilegeLevel.DebugWithDriverChanges)
            {
                throw new RfsgException(RfsgException.PrivilegeNotGranted, "The debug session may not change the device.");
            }
        }

        internal T GetDesired<T>(string context, int id, T defaultValue = default)
        {
            CheckOpen();
            return _device.Attributes.TryGetValue((context, id), out var entry) ? Convert<T>(entry.Desired) : defaultValue;
        }

        /// <summary>
        /// The value committed last, or the desired value while the attribute was never committed.
        /// </summary>
        internal T GetResolved<T>(string context, int id, T defaultValue = default)
        {
            CheckOpen();
            if (!_device.Attributes.TryGetValue((context, id), out var entry))
            {
                return defaultValue;
            }
            return Convert<T>(entry.IsCommitted ? entry.Committed : entry.Desired);
        }

        /// <summary>
        /// The value is stored exactly as passed: this stub checks no range, coerces nothing and
        /// accepts any attribute id, whereas the driver validates values and rejects attributes it
        /// does not support.
        /// </summary>
        internal void Set(string context, int id, object value, RfsgAttributeAuthor author = RfsgAttributeAuthor.User)
        {
            CheckCanChangeDevice();
            if (!_device.Attributes.TryGetValue((context, id), out var entry))
            {
                _device.Attributes[(context, id)] = entry = new AttributeEntry();
            }
            entry.Desired = value;
            entry.Author = author;
        }

        internal RfsgAttributeAuthor GetAuthor(string context, int id)
        {
            CheckOpen();
            return _device.Attributes.TryGetValue((context, id), out var entry) ? entry.Author : RfsgAttributeAuthor.Default;
        }

        internal void ResetAttribute(string context, int id)
        {
            CheckCanChangeDevice();
            _device.Attributes.Remove((context, id));
        }

        /// <summary>
        /// Each desired value is copied unchanged, while the driver may coerce values as it applies
        /// them to the hardware, so a committed value there can differ from the desired one.
        /// </summary>
        internal void Commit()
        {
            CheckCanChangeDevice();
            foreach (var entry in _device.Attributes.Values)
            {
                entry.Committed = entry.Desired;
                entry.IsCommitted = true;
            }
        }

        /// <summary>
        /// Only the Routes flag is read, and waveforms and de-embedding tables are never cleared
        /// here, whereas the driver's reset with options also deletes them unless their steps are
        /// omitted.
        /// </summary>
        internal void Reset(RfsgResetStepsToOmit stepsToOmit)
        {
            CheckCanChangeDevice();
            var keep = stepsToOmit.HasFlag(RfsgResetStepsToOmit.Routes) ? _routeAttributeIds : new HashSet<int>();
            foreach (var key in _device.Attributes.Keys.Where(key => !keep.Contains(key.Id)).ToList())
            {
                _device.Attributes.Remove(key);
            }
            _device.GenerationStatus = RfsgGenerationStatus.Idle;
        }

        /// <summary>
        /// The configuration as JSON: the driver version that generated it, the attributes set by
        /// the user, the waveforms and the selected waveform.
        /// </summary>
        internal string ExportConfiguration()
        {
            CheckOpen();
            var attributes = _device.Attributes.Where(pair => pair.Value.Author == RfsgAttributeAuthor.User)
                .Select(pair => new JObject { ["context"] = pair.Key.Context, ["id"] = pair.Key.Id, ["value"] = JToken.FromObject(pair.Value.Desired) });
            var waveforms = Arb.WaveformList.Select(waveform => new JObject { ["name"] = waveform.Name, ["filePath"] = waveform.FilePath });
            return new JObject
            {
                ["generatedBy"] = new JObject { ["version"] = DriverVersion },
                ["attributes"] = new JArray(attributes),
                ["waveforms"] = new JArray(waveforms),
                ["selectedWaveform"] = Arb.SelectedWaveform
            }.ToString(Newtonsoft.Json.Formatting.None);
        }

        internal void ImportConfiguration(string configuration)
        {
            CheckOpen();
            var json = JObject.Parse(configuration);
            foreach (var attribute in json["attributes"])
            {
                var value = attribute["value"];
                Set((string)attribute["context"], (int)attribute["id"], value is JArray array ? array.ToObject<double[]>() : ((JValue)value).Value);
            }
            foreach (var waveform in json["waveforms"])
            {
                Arb.AddWaveform((string)waveform["name"], (string)waveform["filePath"]);
            }
        }

        private static T Convert<T>(object value)
        {
            return value is T typed ? typed : (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        private static Dictionary<string, string> ParseOptionString(string optionString, out bool isSimulated)
        {
            var options = (optionString ?? string.Empty).Split(new[] { ',' }, 2)
                .Select(option => option.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim(), StringComparer.OrdinalIgnoreCase);
            isSimulated = options.TryGetValue("Simulate", out var simulate) && simulate == "1";
            var setup = new Dictionary<string, string>();
            if (options.TryGetValue("DriverSetup", out var driverSetup))
            {
                foreach (var pair in driverSetup.Split(';').Select(entry => entry.Split(new[] { ':' }, 2)).Where(pair => pair.Length == 2))
                {
                    setup[pair[0].Trim()] = pair[1].Trim();
                }
            }
            return setup;
        }

        /// <summary>
        /// The device's state: a debug session opened in the process that holds the device's
        /// session shares it.
        /// </summary>
        private sealed class DeviceState
        {
            public readonly Dictionary<(string Context, int Id), AttributeEntry> Attributes = new Dictionary<(string, int), AttributeEntry>();
            public RfsgGenerationStatus GenerationStatus = RfsgGenerationStatus.Idle;
        }

        private sealed class AttributeEntry
        {
            public object Desired;
            public object Committed;
            public bool IsCommitted;
            public RfsgAttributeAuthor Author;
        }
    }

    public sealed class RfsgDriverOperation
    {
        public event EventHandler<RfsgWarningEventArgs> Warning;

        /// <summary>
        /// The device reports a warning.
        /// </summary>
        internal void RaiseWarning(int code, string message) => Warning?.Invoke(this, new RfsgWarningEventArgs(code, message));
    }

    public sealed class RfsgRF
    {
        private readonly NIRfsg _session;

        internal RfsgRF(NIRfsg session)
        {
            _session = session;
        }

        public double Frequency
        {
            get => _session.GetResolved<double>(string.Empty, NIRfsg.FrequencyId);
            set => _session.Set(string.Empty, NIRfsg.FrequencyId, value);
        }

        public bool OutputEnabled
        {
            get => _session.GetResolved(string.Empty, NIRfsg.OutputEnabledId, true);
            set => _session.Set(string.Empty, NIRfsg.OutputEnabledId, value);
        }

        public RfsgRFPowerLevelType PowerLevelType
        {
            get => (RfsgRFPowerLevelType)_session.GetResolved(string.Empty, NIRfsg.PowerLevelTypeId, (int)RfsgRFPowerLevelType.AveragePower);
            set => _session.Set(string.Empty, NIRfsg.PowerLevelTypeId, (int)value);
        }
    }

    public sealed class RfsgUtility
    {
        private readonly NIRfsg _session;

        internal RfsgUtility(NIRfsg session)
        {
            _session = session;
        }

        public void Commit() => _session.Commit();

        public void ResetWithOptions(RfsgResetStepsToOmit stepsToOmit) => _session.Reset(stepsToOmit);

        public void ResetAttribute(string channelName, int attributeId) => _session.ResetAttribute(channelName, attributeId);

        public void ExportConfigurationBuffer(string channelName, out string configuration) => configuration = _session.ExportConfiguration();

        public void ImportConfigurationBuffer(string channelName, string configuration) => _session.ImportConfiguration(configuration);

        public void SaveConfigurationsToFile(string channelName, string filePath) => File.WriteAllText(filePath, _session.ExportConfiguration());

        public void GetAttributeDouble(string channelName, int attributeId, out double value) => value = _session.GetResolved<double>(channelName, attributeId);

        public void GetDesiredAttributeDouble(string channelName, int attributeId, out double value) => value = _session.GetDesired<double>(channelName, attributeId);

        public void SetAttributeDouble(string channelName, int attributeId, double value) => _session.Set(channelName, attributeId, value);

        public void GetAttributeBool(string channelName, int attributeId, out bool value) => value = _session.GetResolved<bool>(channelName, attributeId);

        public void GetDesiredAttributeBool(string channelName, int attributeId, out bool value) => value = _session.GetDesired<bool>(channelName, attributeId);

        public void SetAttributeBool(string channelName, int attributeId, bool value) => _session.Set(channelName, attributeId, value);

        public void GetAttributeInt(string channelName, int attributeId, out int value) => value = _session.GetResolved<int>(channelName, attributeId);

        public void GetDesiredAttributeInt(string channelName, int attributeId, out int value) => value = _session.GetDesired<int>(channelName, attributeId);

        public void SetAttributeInt(string channelName, int attributeId, int value) => _session.Set(channelName, attributeId, value);

        public void GetAttributeLong(string channelName, int attributeId, out long value) => value = _session.GetResolved<long>(channelName, attributeId);

        public void GetDesiredAttributeLong(string channelName, int attributeId, out long value) => value = _session.GetDesired<long>(channelName, attributeId);

        public void SetAttributeLong(string channelName, int attributeId, long value) => _session.Set(channelName, attributeId, value);

        public void GetAttributeString(string channelName, int attributeId, out string value) => value = _session.GetResolved(channelName, attributeId, string.Empty);

        public void GetDesiredAttributeString(string channelName, int attributeId, out string value) => value = _session.GetDesired(channelName, attributeId, string.Empty);

        public void SetAttributeString(string channelName, int attributeId, string value) => _session.Set(channelName, attributeId, value);
    }
}
