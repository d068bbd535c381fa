// Stand-in for the RFSG .NET driver's session parts: arb waveforms and markers, triggers, debug
// privileges and attribute authors, self-calibration, signal path, de-embedding tables and the
// configuration list. Waveforms and S2P tables are named by files that must exist; their
// contents are not read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.ModularInstruments.NIRfsg.Restricted;

namespace NationalInstruments.ModularInstruments.NIRfsg
{
    public sealed class RfsgArb
    {
        private readonly NIRfsg _session;
        private string _selectedWaveform = string.Empty;

        internal RfsgArb(NIRfsg session)
        {
            _session = session;
            Waveforms = new RfsgWaveforms(this);
            DataTransfer = new RfsgDataTransfer(session);
        }

        public RfsgWaveforms Waveforms { get; }

        public RfsgDataTransfer DataTransfer { get; }

        internal List<RfsgWaveform> WaveformList { get; } = new List<RfsgWaveform>();

        public string SelectedWaveform
        {
            get
            {
                _session.CheckOpen();
                return _selectedWaveform;
            }
            set
            {
                _session.CheckOpen();
                _selectedWaveform = Waveforms[value].Name;
            }
        }

        public void ReadAndDownloadWaveformFromFileTdms(string waveformName, string filePath, int waveformIndex)
        {
            // Only the file's existence is checked and waveformIndex is ignored, whereas the
            // driver reads the waveform data from the TDMS file and downloads it to the device.
            _session.CheckOpen();
            if (!File.Exists(filePath))
            {
                throw new RfsgException(RfsgException.FileNotFound, $"The waveform file {filePath} does not exist.");
            }
            AddWaveform(waveformName, filePath);
        }

        public void GetWaveformNames(ref string[] waveformNames)
        {
            _session.CheckOpen();
            waveformNames = WaveformList.Select(waveform => waveform.Name).ToArray();
        }

        public void ClearWaveform(string waveformName)
        {
            // This stub makes no closed-session check here, so a closed session can still clear a
            // waveform, whereas the driver rejects calls on a closed session.
            WaveformList.Remove(Waveforms[waveformName]);
            if (_selectedWaveform == waveformName)
            {
                _selectedWaveform = string.Empty;
            }
        }

        internal void AddWaveform(string waveformName, string filePath)
        {
            WaveformList.RemoveAll(waveform => waveform.Name == waveformName);
            WaveformList.Add(new RfsgWaveform(_session, waveformName, filePath));
        }
    }

    public sealed class RfsgWaveforms
    {
        private readonly RfsgArb _arb;

        internal RfsgWaveforms(RfsgArb arb)
        {
            _arb = arb;
        }

        public RfsgWaveform this[string waveformName] =>
            _arb.WaveformList.FirstOrDefault(waveform => waveform.Name == waveformName)
            ?? throw new RfsgException(RfsgException.NameNotFound, $"The waveform {waveformName} does not exist.");
    }

    /// <summary>
    /// A waveform's burst and marker locations are attributes of its context, "waveform::name".
    /// </summary>
    public sealed class RfsgWaveform
    {
        private readonly NIRfsg _session;

        internal RfsgWaveform(NIRfsg session, string name, string filePath)
        {
            _session = session;
            Name = name;
            FilePath = filePath;
            Markers = Enumerable.Range(0, 4).Select(index => new RfsgMarker(session, $"{Context}/marker{index}")).ToArray();
        }

        public string Name { get; }

        public string FilePath { get; }

        public IReadOnlyList<RfsgMarker> Markers { get; }

        private string Context => "waveform::" + Name;

        public void SetWaveformBurstStartLocations(double[] locations) => _session.Set(Context, NIRfsg.BurstStartLocationsId, locations);

        public void SetWaveformBurstStopLocations(double[] locations) => _session.Set(Context, NIRfsg.BurstStopLocationsId, locations);

        public void GetWaveformBurstStartLocations(ref double[] locations) => locations = _session.GetDesired(Context, NIRfsg.BurstStartLocationsId, new double[0]);

        public void GetWaveformBurstStopLocations(ref double[] locations) => locations = _session.GetDesired(Context, NIRfsg.BurstStopLocationsId, new double[0]);
    }

    public sealed class RfsgMarker
    {
        private readonly NIRfsg _session;
        private readonly string _context;

        internal RfsgMarker(NIRfsg session, string context)
        {
            _session = session;
            _context = context;
        }

        public void SetMarkerEventLocations(double[] locations) => _session.Set(_context, NIRfsg.MarkerEventLocationsId, locations);

        public void GetMarkerEventLocations(ref double[] locations) => locations = _session.GetDesired(_context, NIRfsg.MarkerEventLocationsId, new double[0]);
    }

    public sealed class RfsgDataTransfer
    {
        internal RfsgDataTransfer(NIRfsg session)
        {
            Streaming = new RfsgStreaming(session);
        }

        public RfsgStreaming Streaming { get; }
    }

    public sealed class RfsgStreaming
    {
        private readonly NIRfsg _session;

        internal RfsgStreaming(NIRfsg session)
        {
            _session = session;
        }

        public bool StreamingEnabled
        {
            get => _session.GetResolved<bool>(string.Empty, NIRfsg.StreamingEnabledId);
            set => _session.Set(string.Empty, NIRfsg.StreamingEnabledId, value);
        }
    }

    public sealed class RfsgBasicConfigurationList
    {
        private readonly NIRfsg _session;

        internal RfsgBasicConfigurationList(NIRfsg session)
        {
            _session = session;
        }

        public string ActiveList
        {
            get => _session.GetResolved(string.Empty, NIRfsg.ConfigurationListNameId, string.Empty);
            set => _session.Set(string.Empty, NIRfsg.ConfigurationListNameId, value);
        }
    }

    public sealed class RfsgTriggers
    {
        internal RfsgTriggers(NIRfsg session)
        {
            StartTrigger = new RfsgSoftwareTrigger(session, "StartTrigger");
            ScriptTriggers = Enumerable.Range(0, 4).Select(index => new RfsgSoftwareTrigger(session, "ScriptTrigger" + index)).ToArray();
        }

        public RfsgSoftwareTrigger StartTrigger { get; }

        public IReadOnlyList<RfsgSoftwareTrigger> ScriptTriggers { get; }

        /// <summary>
        /// The triggers sent to the device, in order.
        /// </summary>
        internal List<string> SentTriggers { get; } = new List<string>();
    }

    public sealed class RfsgSoftwareTrigger
    {
        private readonly NIRfsg _session;
        private readonly string _name;

        internal RfsgSoftwareTrigger(NIRfsg session, string name)
        {
            _session = session;
            _name = name;
        }

        public void SendSoftwareEdgeTrigger()
        {
            // Only the trigger's name is recorded, whereas the driver sends the software edge
            // trigger to the device.
            _session.CheckOpen();
            _session.Triggers.SentTriggers.Add(_name);
        }
    }

    public sealed class RfsgCalibration
    {
        internal RfsgCalibration(NIRfsg session)
        {
            Self = new RfsgSelfCalibration(session);
        }

        public RfsgSelfCalibration Self { get; }
    }

    public sealed class RfsgSelfCalibration
    {
        private readonly NIRfsg _session;

        internal RfsgSelfCalibration(NIRfsg session)
        {
            _session = session;
        }

        /// <summary>
        /// The steps omitted by the last self-calibration and its range, null for a full one.
        /// </summary>
        internal RfsgSelfCalibrationSteps? LastStepsOmitted { get; private set; }

        internal double[] LastRange { get; private set; }

        public void SelfCalibrate()
        {
            // No calibration runs in this stub; it only clears the recorded steps and range,
            // whereas the driver performs a self-calibration on the device.
            _session.CheckOpen();
            LastStepsOmitted = null;
            LastRange = null;
        }

        public void SelfCalibrateRange(RfsgSelfCalibrationSteps stepsToOmit, double minimumFrequency, double maximumFrequency,
            double minimumPowerLevel, double maximumPowerLevel)
        {
            // The arguments are only recorded, whereas the driver calibrates the device over the
            // given frequency and power range.
            _session.CheckOpen();
            LastStepsOmitted = stepsToOmit;
            LastRange = new[] { minimumFrequency, maximumFrequency, minimumPowerLevel, maximumPowerLevel };
        }
    }

    public sealed class RfsgSignalPath
    {
        private readonly NIRfsg _session;

        internal RfsgSignalPath(NIRfsg session)
        {
            _session = session;
        }

        public string SelectedPorts
        {
            get => _session.GetResolved(string.Empty, NIRfsg.SelectedPortsId, string.Empty);
            set => _session.Set(string.Empty, NIRfsg.SelectedPortsId, value);
        }
    }

    public sealed class RfsgDeembedding
    {
        private readonly NIRfsg _session;
        private readonly Dictionary<string, RfsgChannelBasedDeembedding> _ports = new Dictionary<string, RfsgChannelBasedDeembedding>();

        internal RfsgDeembedding(NIRfsg session)
        {
            _session = session;
        }

        public RfsgChannelBasedDeembedding this[string port]
        {
            get
            {
                if (!_ports.TryGetValue(port, out var deembedding))
                {
                    _ports[port] = deembedding = new RfsgChannelBasedDeembedding(_session, port);
                }
                return deembedding;
            }
        }
    }

    /// <summary>
    /// The de-embedding tables of one port; its selected table and type are attributes of the
    /// port's context.
    /// </summary>
    public sealed class RfsgChannelBasedDeembedding
    {
        private readonly NIRfsg _session;
        private readonly string _port;

        internal RfsgChannelBasedDeembedding(NIRfsg session, string port)
        {
            _session = session;
            _port = port;
        }

        /// <summary>
        /// Each table's interpolation: "Nearest", "Linear" with its format, or "Spline".
        /// </summary>
        internal Dictionary<string, string> Tables { get; } = new Dictionary<string, string>();

        public string DeembeddingSelectedTable
        {
            get => _session.GetResolved(_port, NIRfsg.DeembeddingSelectedTableId, string.Empty);
            set => _session.Set(_port, NIRfsg.DeembeddingSelectedTableId, value);
        }

        public RfsgDeembeddingType DeembeddingType
        {
            get => (RfsgDeembeddingType)_session.GetResolved<int>(_port, NIRfsg.DeembeddingTypeId);
            set => _session.Set(_port, NIRfsg.DeembeddingTypeId, (int)value);
        }

        public void CreateDeembeddingSParameterTableS2pFile(string tableName, string s2pFilePath, RfsgSParameterOrientation orientation)
        {
            // Only the file's existence is checked, the S-parameters are not read and the
            // orientation is ignored, whereas the driver loads the table's data from the S2P file.
            _session.CheckOpen();
            if (!File.Exists(s2pFilePath))
            {
                throw new RfsgException(RfsgException.FileNotFound, $"The S2P file {s2pFilePath} does not exist.");
            }
            Tables[tableName] = "Nearest";
        }

        public void ConfigureDeembeddingTableInterpolationNearest(string tableName) => SetInterpolation(tableName, "Nearest");

        public void ConfigureDeembeddingTableInterpolationLinear(string tableName, RfsgLinearInterpolationFormat format) => SetInterpolation(tableName, "Linear " + format);

        public void ConfigureDeembeddingTableInterpolationSpline(string tableName) => SetInterpolation(tableName, "Spline");

        public void GetDeembeddingTableNames(ref string[] tableNames)
        {
            _session.CheckOpen();
            tableNames = Tables.Keys.ToArray();
        }

        private void SetInterpolation(string tableName, string interpolation)
        {
            _session.CheckOpen();
            if (!Tables.ContainsKey(tableName))
            {
                throw new RfsgException(RfsgException.NameNotFound, $"The de-embedding table {tableName} does not exist.");
            }
            Tables[tableName] = interpolation;
        }
    }
}

namespace NationalInstruments.ModularInstruments.NIRfsg.Restricted
{
    /// <summary>
    /// Debug sessions are granted privileges: control grants debugging with driver changes, which
    /// a debug session needs to change the device.
    /// </summary>
    public sealed class RfsgDriverDebug
    {
        private readonly NIRfsg _session;

        internal RfsgDriverDebug(NIRfsg session)
        {
            _session = session;
        }

        public void RequestPrivilege(PrivilegeLevel privilegeLevel)
        {
            _session.CheckOpen();
            if (!_session.IsDebugSession)
            {
                throw new RfsgException(RfsgException.PrivilegeNotGranted, "Only debug sessions are granted privileges.");
            }
            PrivilegeLevel = privilegeLevel == PrivilegeLevel.Control ? PrivilegeLevel.DebugWithDriverChanges : privilegeLevel;
        }

        internal PrivilegeLevel PrivilegeLevel { get; private set; } = PrivilegeLevel.DebugOnly;

        public void GetPrivilegeLevel(out PrivilegeLevel privilegeLevel)
        {
            _session.CheckOpen();
            privilegeLevel = PrivilegeLevel;
        }

        public void GetAttributeAuthor(string channelName, int attributeId, out RfsgAttributeAuthor author) => author = _session.GetAuthor(channelName, attributeId);
    }
}
