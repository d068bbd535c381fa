/*
 * Routes signal generator operations for named sources to the driver sessions held by one
 * ActiveSessionManager, covering waveforms, markers, typed attributes, ports and paths,
 * deembedding tables, self-calibration and software triggers. Nearly every method first resolves
 * the source to its session and then calls into that session. Start, Stop, Reset, Close, session
 * creation, monitor-mode setup and channel queries go through a strategy object that is chosen
 * anew on each access from the DebugStateMachine's monitor mode and debug status. Two pieces of
 * state link calls over time: OnOutputDisabled queues sources that ValidateConfiguration later
 * commits, and ConfigureMonitorMode records the prior mode and status that CreateSessionForSource
 * uses to decide recovery mode. Burst and marker location getters read driver data only when the
 * attribute's author is the user, and return empty arrays otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.JallaTra;
using NationalInstruments.InstrumentFramework.RF;
using NationalInstruments.InstrumentFramework.RF.Calibration;
using NationalInstruments.InstrumentFramework.RF.Deembedding;
using NationalInstruments.InstrumentFramework.RFSigGen;
using NationalInstruments.ModularInstruments.NIRfsg;
using NationalInstruments.ModularInstruments.NIRfsg.Restricted;
using static NationalInstruments.InstrumentFramework.RFSigGen.WaveformConfigurationUtility;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    /// <summary>
    /// Owns exactly one ActiveSessionManager and one DebugStateMachine for its lifetime, and every
    /// operation on this instance shares them.
    /// </summary>
    internal sealed class DriverOperations : BaseDriverOperations, IDriverOperations
    {
        /// <summary>
        /// Waveform index passed to the TDMS read in ReadAndDownloadWaveformFromFile; it is always
        /// zero in this class.
        /// </summary>
        private const int DefaultWaveformIndex = 0;

        /// <summary>
        /// Attribute ID whose authorship GetMarkerEventLocations checks under a waveform-and-marker
        /// context.
        /// </summary>
        private const int MarkerEventLocationAttributeId = 1150269;

        /// <summary>
        /// Attribute IDs whose authorship the burst start and stop getters check under the
        /// waveform's context before reading locations.
        /// </summary>
        private const int BurstStartLocationsWaveformContextAttributeID = 1150267;
        private const int BurstStopLocationsWaveformContextAttributeID = 1150268;

        /// <summary>
        /// Attribute IDs read through the string and integer getters, with the port as the context
        /// specifier, by GetDeembeddingSelectedTable and GetDeembeddingType.
        /// </summary>
        private const int DeembeddingSelectedTableAttributeID = 1150253;
        private const int DeembeddingTypeAttributeID = 1150252;

        /// <summary>
        /// Attribute IDs read as comma-separated strings or a single string by the port and path
        /// getters, always with DefaultPort as the context specifier.
        /// </summary>
        private const int SelectedPortsAttributeID = 1150241;
        private const int AvailablePortsAttributeID = 1150249;
        private const int AvailablePathsAttributeID = 1150312;

        /// <summary>
        /// Fallback context specifier used whenever a port fails PortConfiguration.IsPortValid, and
        /// the fixed context for port and path queries.
        /// </summary>
        private const string DefaultPort = "";

        /// <summary>
        /// Joins a waveform context to a marker name; for markerIndex 2 the context becomes the
        /// waveform's context followed by "/marker2".
        /// </summary>
        private const string ContextSpecifierSeparator = "/";

        private readonly ActiveSessionManager _activeSessionManager;
        private readonly DebugStateMachine _debugStateMachine;
        private readonly IInstrumentNotificationCollection _instrumentNotificationCollection;
        private readonly IDriverOperationsStrategy _standaloneModeDriverOperationsStrategy;
        private readonly IDriverOperationsStrategy _waitingForSessionsDriverOperationsStrategy;
        private readonly IDriverOperationsStrategy _monitorModeDriverOperationsStrategy;
        private readonly IDriverOperationsStrategy _debugControllerDriverOperationsStrategy;
        /// <summary>
        /// Indexed by markerIndex in GetMarkerEventLocations, so only indexes 0 to 3 are valid
        /// there; any other index throws IndexOutOfRangeException before the driver is called.
        /// </summary>
        private readonly string[] _markerNames = { "marker0", "marker1", "marker2", "marker3" };
        /// <summary>
        /// Snapshot of the state machine taken just before each ConfigureMonitorMode change;
        /// CreateSessionForSource reads it to decide recovery mode.
        /// </summary>
        private MonitorMode _previousMonitorMode;
        private DebugStatus _previousDebugStatus;
        /// <summary>
        /// Sources whose output was disabled and still need a commit; the set ignores duplicate
        /// sources and is emptied by ValidateConfiguration.
        /// </summary>
        private readonly HashSet<string> _outputDisabledSourcesNeedingCommit = new HashSet<string>();

        public DriverOperations(IDeviceManager deviceManager, MIDriverUtility driverUtility,
            IInstrumentNotificationCollection notificationCollection, ISessionCreationStrategy sessionCreationStrategy)
        {
            DeviceManager = deviceManager;
            DriverUtility = driverUtility;

            _debugStateMachine = new DebugStateMachine(this);
            // The session manager must exist before SessionParameters is built, because the
            // parameters take its unique session identifier.
            _activeSessionManager = new ActiveSessionManager(deviceManager, driverUtility, sessionCreationStrategy, notificationCollection);
            SessionParameters = new SessionParameters(_activeSessionManager.UniqueSessionIdentifier);
            _instrumentNotificationCollection = notificationCollection;
            _standaloneModeDriverOperationsStrategy = new StandaloneModeDriverOperationsStrategy();
            _waitingForSessionsDriverOperationsStrategy = new WaitingForSessionsDriverOperationsStrategy();
            _monitorModeDriverOperationsStrategy = new MonitorModeDriverOperationsStrategy();
            _debugControllerDriverOperationsStrategy = new DebugControllerDriverOperationsStrategy();
            // Starting values used when CreateSessionForSource runs before any
            // ConfigureMonitorMode call has recorded a real previous state.
            _previousMonitorMode = MonitorMode.ControlMode;
            _previousDebugStatus = DebugStatus.NoController;
        }

        public IEnumerable<IDeviceInformation> DeviceInformation { get; set; } = null!;

        public override IDeviceManager DeviceManager { get; }

        public MIDriverUtility DriverUtility { get; }

        public override ISessionParameters SessionParameters { get; }

        public MonitorMode MonitorMode => _debugStateMachine.MonitorMode;

        public DebugStatus DebugStatus => _debugStateMachine.DebugStatus;

        /// <summary>
        /// Maps the two monitor modes to driver privilege levels for TryRequestDebuggingPrivilege;
        /// only ControlMode and MonitorMode have entries.
        /// </summary>
        private static readonly IDriverValueConverter<MonitorMode, PrivilegeLevel> _debugPrivilegeValueConverter = DriverValueConverterFactory.Create(new Dictionary<MonitorMode, PrivilegeLevel>()
        {
            {MonitorMode.ControlMode, PrivilegeLevel.Control },
            {MonitorMode.MonitorMode, PrivilegeLevel.Monitor }
        });

        /// <summary>
        /// Converters from framework enums to driver enums, used when writing deembedding settings;
        /// the deembedding type converter is also used in reverse when reading the type back.
        /// </summary>
        private static readonly IDriverValueConverter<SParameterOrientation, RfsgSParameterOrientation> _sParameterOrientationValueConverter =
            DriverValueConverterFactory.Create(new Dictionary<SParameterOrientation, RfsgSParameterOrientation>()
            {
                { SParameterOrientation.TestPortModule1, RfsgSParameterOrientation.TestPortModule1 },
                { SParameterOrientation.TestPortModule2, RfsgSParameterOrientation.TestPortModule2 }
            });

        private static readonly IDriverValueConverter<LinearInterpolationFormat, RfsgLinearInterpolationFormat> _linearInterpolationFormatValueConverter =
            DriverValueConverterFactory.Create(new Dictionary<LinearInterpolationFormat, RfsgLinearInterpolationFormat>()
            {
                { LinearInterpolationFormat.MagnitudeInDb, RfsgLinearInterpolationFormat.MagnitudeInDb },
                { LinearInterpolationFormat.MagnitudeInVoltsRms, RfsgLinearInterpolationFormat.MagnitudeInVoltsRms },
                { LinearInterpolationFormat.MagnitudeInWatts, RfsgLinearInterpolationFormat.MagnitudeInWatts }
            });

        private static readonly IDriverValueConverter<DeembeddingType, RfsgDeembeddingType> _deembeddingTypeValueConverter =
            DriverValueConverterFactory.Create(new Dictionary<DeembeddingType, RfsgDeembeddingType>()
            {
                { DeembeddingType.None, RfsgDeembeddingType.None },
                { DeembeddingType.CustomTable, RfsgDeembeddingType.CustomTable },
                { DeembeddingType.Measured, RfsgDeembeddingType.Measured }
            });

        /// <summary>
        /// Evaluated on every access, so each call can get a different strategy if the mode or
        /// status changed in between. The checks run in a fixed order: waiting for sessions, then
        /// monitor, then control, then standalone; the first match wins. If any check throws, the
        /// standalone strategy is returned.
        /// </summary>
        private IDriverOperationsStrategy DriverOperationsStrategy
        {
            get
            {
                try
                {
                    if (_debugStateMachine.MonitorMode.IsWaitingForSessions(_debugStateMachine.DebugStatus))
                    {
                        return _waitingForSessionsDriverOperationsStrategy;
                    }
                    if (_debugStateMachine.MonitorMode.IsMonitorMode(_debugStateMachine.DebugStatus))
                    {
                        return _monitorModeDriverOperationsStrategy;
                    }
                    if (_debugStateMachine.MonitorMode.IsControlMode(_debugStateMachine.DebugStatus))
                    {
                        return _debugControllerDriverOperationsStrategy;
                    }
                    if (_debugStateMachine.MonitorMode.IsStandaloneMode(_debugStateMachine.DebugStatus))
                    {
                        return _standaloneModeDriverOperationsStrategy;
                    }
                    return null!;
                }
                catch
                {
                    return _standaloneModeDriverOperationsStrategy;
                }
            }
        }

        public override void ClearConfiguration(string taskName)
        {
            // RFSigGen has no "ClearConfiguration" in the SGDeviceInstrument level, but derived 
            // instruments that have decided to expose ClearConfiguration can use this hook. 
            // This is because if some instruments expose it, and some do not, it is harder 
            // to write instrument-agnostic code.
        }

        /// <summary>
        /// The format output carries the manager's configuration driver version string, alongside
        /// the exported configuration text.
        /// </summary>
        public override void ExportConfiguration(string taskName, out string configuration, out string configurationFormat)
        {
            configuration = _activeSessionManager.ExportConfiguration();
            configurationFormat = _activeSessionManager.ConfigurationDriverVersion;
        }

        /// <summary>
        /// Writes one file for each hardware or simulated session. The file name is the prefix
        /// followed by the device name taken from the source; for example, prefix "cfg_" and device
        /// "Dev1" give a name built from "cfg_Dev1" with the configuration file extension.
        /// </summary>
        public override void ExportConfigurationFile(string path, string filePrefix)
        {
            foreach (var (source, session) in _activeSessionManager.SessionCollection.GetDictionaryForSessionType(SessionType.Hardware | SessionType.Simulated))
            {
                var deviceName = source.GetDeviceNameFromChannelSource();
                var filePath = GetExportConfigurationFilePath(path, filePrefix + deviceName, Constants.ConfigurationFileExtension);
                session.Utility.SaveConfigurationsToFile(source, filePath);
            }
        }

        /// <summary>
        /// Imports the configuration to the session.
        /// </summary>
        /// <param name="configuration">The string containing the XML configuration.</param>
        public override void ImportConfiguration(string configuration)
        {
            _activeSessionManager.ImportConfiguration(configuration);
        }

        public override void ValidateConfiguration()
        {
            // Required call to validate configuration so frequency between cluster LO and channel/port LO is synchronized.
            foreach (var session in _activeSessionManager.ActiveSessions)
            {
                // The discard exists only to force the property read on each active session; the
                // value itself is not used.
                _ = session.RF.Frequency;
            }

            // Sources are mapped to sessions and collected into a set, so a session shared by
            // several queued sources is committed only once.
            var sessionsNeedingCommit = _outputDisabledSourcesNeedingCommit
                .Select(source => _activeSessionManager.GetSessionForSource(source)).ToHashSet();
            // The queue is cleared before the commits run, so if a Commit throws, the remaining
            // sessions are not committed and their sources are not retried on the next validation.
            _outputDisabledSourcesNeedingCommit.Clear();

            // Required call to validate and commit output disabling, since this only takes effect after Initiate()
            foreach (var session in sessionsNeedingCommit)
            {
                session.Utility.Commit();
            }
        }

        public override void Initialize(string taskName, bool reset)
        {
            // RFSigGen has no "Initialize" in the SGDeviceInstrument level, but derived 
            // instruments that have decided to expose Initialize can use this hook. 
            // This is because if some instruments expose it, and some do not, it is harder 
            // to write instrument-agnostic code.
        }

        public override void Start()
        {
            // What Start does depends on the strategy chosen for the current monitor mode and
            // debug status at the moment of the call.
            DriverOperationsStrategy.Start(_activeSessionManager);
        }

        /// <summary>
        /// Aborts the RF generation. Torn down to be the same as Stop because
        /// NI RFSG does not provide a mechanism to abort properties as FGENs do.
        /// </summary>
        public override void Abort()
        {
            Stop();
        }

        /// <summary>
        /// Stops the RF generation.
        /// </summary>
        public override void Stop()
        {
            // Goes through the same mode-dependent strategy as Start, so Stop and Abort behave
            // differently in monitor, control, waiting and standalone modes.
            DriverOperationsStrategy.Stop(_activeSessionManager);
        }

        /// <summary>
        /// Resets the driver by closing the NI-RFSG driver session
        /// leaving the driver in an unconfigured state.
        /// i.e. all properties will be equivalent to those at driver initialization.
        /// </summary>
        public void Reset()
        {
            DriverOperationsStrategy.Reset(_activeSessionManager);
        }

        public void ForceTrigger(SourceIdentificationInformation sourceIdInfo, SoftwareTriggerType softwareTriggerType)
        {
            // The session lookup runs before the switch, so an unknown source fails before the
            // trigger type is checked.
            var triggers = _activeSessionManager.GetSessionForSource(sourceIdInfo.Source).Triggers;
            switch (softwareTriggerType)
            {
                case SoftwareTriggerType.Start:
                    triggers.StartTrigger.SendSoftwareEdgeTrigger();
                    break;
                // Script0 to Script3 map to ScriptTriggers indexes 0 to 3. Any other trigger type
                // throws ArgumentOutOfRangeException and no trigger is sent.
                case SoftwareTriggerType.Script0:
                    triggers.ScriptTriggers[0].SendSoftwareEdgeTrigger();
                    break;
                case SoftwareTriggerType.Script1:
                    triggers.ScriptTriggers[1].SendSoftwareEdgeTrigger();
                    break;
                case SoftwareTriggerType.Script2:
                    triggers.ScriptTriggers[2].SendSoftwareEdgeTrigger();
                    break;
                case SoftwareTriggerType.Script3:
                    triggers.ScriptTriggers[3].SendSoftwareEdgeTrigger();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(softwareTriggerType));
            }
        }

        public void OnDeviceRenameOrRelink(string oldDeviceName, string newDeviceName)
        {
            // Only the configuration held by the session manager is renamed; open sessions are not
            // touched here.
            _activeSessionManager.RenameConfiguration(oldDeviceName, newDeviceName);
        }

        /// <summary>
        /// Only records the source; the commit that makes the disabling take effect happens in the
        /// next ValidateConfiguration.
        /// </summary>
        public void OnOutputDisabled(string source)
        {
            _outputDisabledSourcesNeedingCommit.Add(source);
        }

        /// <summary>
        /// Swallows every exception, including a failed session lookup, and reports it only as a
        /// false result.
        /// </summary>
        public bool TryClearWaveform(string source, string waveformName)
        {
            try
            {
                ClearWaveform(source, waveformName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void ReadAndDownloadWaveformFromFile(string source, string waveformName, string filePath)
        {
            // The session lookup is outside any try block, so an unknown source throws to the
            // caller.
            var session = _activeSessionManager.GetSessionForSource(source);

            // We read and download it.
            session.Arb.ReadAndDownloadWaveformFromFileTdms(waveformName, filePath, DefaultWaveformIndex);

            // We select the new waveform after downloading it.
            session.Arb.SelectedWaveform = waveformName;
        }

        /// <summary>
        /// Failures that ExceptionHelper.ShouldExceptionBeCaught accepts become a warning
        /// notification that carries the exception message; all other exceptions propagate to the
        /// caller.
        /// </summary>
        public void AddNewWaveform(string source, string waveformName, string filePath)
        {
            try
            {
                ReadAndDownloadWaveformFromFile(source, waveformName, filePath);
            }
            catch (Exception ex) when (ExceptionHelper.ShouldExceptionBeCaught(ex))
            {
                var exceptionMessage = Strings.DownloadWaveformFromFileWarning + Environment.NewLine + Environment.NewLine + ex.Message;
                var warningNotification = NotificationFactory.AnnounceFromWarning(string.Empty, exceptionMessage, _instrumentNotificationCollection, NotificationIdentifier.IlwaveWarning);
                _instrumentNotificationCollection.Add(warningNotification);
            }
        }

        public string GetSelectedWaveformOrEmpty(string source)
        {
            var session = _activeSessionManager.GetSessionForSource(source);
            var selectedWaveform = string.Empty;

            // Only the property read is guarded; a catchable failure leaves the result as
            // string.Empty, while a failed session lookup still throws.
            try
            {
                selectedWaveform = session.Arb.SelectedWaveform;
            }
            catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
            {
            }

            return selectedWaveform;
        }

        public void SetSelectedWaveform(string source, string selectedWaveform)
        {
            var session = _activeSessionManager.GetSessionForSource(source);
            session.Arb.SelectedWaveform = selectedWaveform;
        }

        public string GetFilePathOrEmpty(string source, string? waveformName)
        {
            // Null, unnamed and no-waveform-selected names return string.Empty without touching
            // any session.
            if (waveformName is null || IsUnnamedWaveform(waveformName) || IsNoWaveformSelected(waveformName))
            {
                return string.Empty;
            }

            var session = _activeSessionManager.GetSessionForSource(source);
            var filePath = string.Empty;

            try
            {
                // Indexing an absent waveform name is one of the failures the catch can turn into
                // an empty path.
                filePath = session.Arb.Waveforms[waveformName].FilePath;
            }
            catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
            {
            }

            return filePath;
        }

        public IEnumerable<double> GetWaveformBurstStartLocations(IChannelParameters channelParameters, string selectedWaveform)
        {
            // Starts empty and stays empty for an unnamed waveform or when the start-location
            // attribute is not user-authored. Only user-authored locations are read, and the
            // driver fills the array through the ref argument.
            var waveformBurstStartLocations = Array.Empty<double>();

            if (IsUnnamedWaveform(selectedWaveform))
            {
                return waveformBurstStartLocations;
            }

            GetAttributeUserAuthored(channelParameters, BurstStartLocationsWaveformContextAttributeID, GetContext(selectedWaveform), out var wasModifiedByUser);
            if (wasModifiedByUser)
            {
                var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
                session.Arb.Waveforms[selectedWaveform].GetWaveformBurstStartLocations(ref waveformBurstStartLocations);
            }

            return waveformBurstStartLocations;
        }

        public IEnumerable<double> GetWaveformBurstStopLocations(IChannelParameters channelParameters, string selectedWaveform)
        {
            // Same rule as the start locations, but checked against the stop-location attribute
            // ID.
            var waveformBurstStopLocations = Array.Empty<double>();

            if (IsUnnamedWaveform(selectedWaveform))
            {
                return waveformBurstStopLocations;
            }

            GetAttributeUserAuthored(channelParameters, BurstStopLocationsWaveformContextAttributeID, GetContext(selectedWaveform), out var wasModifiedByUser);
            if (wasModifiedByUser)
            {
                var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
                session.Arb.Waveforms[selectedWaveform].GetWaveformBurstStopLocations(ref waveformBurstStopLocations);
            }

            return waveformBurstStopLocations;
        }

        public IEnumerable<string> GetWaveformNames(string source)
        {
            var waveformNames = Array.Empty<string>();

            var session = _activeSessionManager.GetSessionForSource(source);
            // The driver replaces the empty array through the ref argument, so the method returns
            // whatever names the driver reports.
            session.Arb.GetWaveformNames(ref waveformNames);
            return waveformNames;
        }

        public void SetMarkerEventLocations(string source, string waveformName, IEnumerable<double> locations, int markerIndex)
        {
            var session = _activeSessionManager.GetSessionForSource(source);
            // The locations are copied into an array before the call; markerIndex indexes the
            // driver's marker collection for that waveform.
            session.Arb.Waveforms[waveformName].Markers[markerIndex].SetMarkerEventLocations(locations.ToArray());
        }

        public IEnumerable<double> GetMarkerEventLocations(IChannelParameters channelParameters, string waveformName, int markerIndex)
        {
            var markerEventLocations = Array.Empty<double>();

            if (IsUnnamedWaveform(waveformName))
            {
                return markerEventLocations;
            }

            // For markerIndex 1, the context is the waveform's context plus "/marker1"; authorship
            // is checked under that exact context.
            var context = $"{GetContext(waveformName)}{ContextSpecifierSeparator}{_markerNames[markerIndex]}";

            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            GetAttributeUserAuthored(channelParameters, MarkerEventLocationAttributeId, context, out var wasModifiedByUser);
            if (wasModifiedByUser)
            {
                // Reached only when the marker locations were user-authored; otherwise the empty
                // array is returned.
                session.Arb.Waveforms[waveformName].Markers[markerIndex].GetMarkerEventLocations(ref markerEventLocations);
            }

            return markerEventLocations;
        }
        
        public GenerationStatus QueryGenerationStatus(SourceIdentificationInformation sourceIdInfo)
        {
            // Every driver status other than Idle counts as Generating.
            return (CheckGenerationStatus(sourceIdInfo) != RfsgGenerationStatus.Idle)
                ? GenerationStatus.Generating
                : GenerationStatus.NotGenerating;
        }

        public void SelfCalibrateRange(string source, SelfCalStepsToOmitParameters selfCalStepsToOmitParameters, SelfCalRangeParameters selfCalRangeParameters)
        {
            var session = _activeSessionManager.GetSessionForSource(source);
            // Steps are passed as flags to omit, followed by the frequency bounds and then the
            // power bounds, each as minimum then maximum.
            var stepsToOmit = GetStepsToOmit(selfCalStepsToOmitParameters);
            session.Calibration.Self.SelfCalibrateRange(stepsToOmit, selfCalRangeParameters.MinimumFrequency,
                selfCalRangeParameters.MaximumFrequency, selfCalRangeParameters.MinimumPowerLevel, selfCalRangeParameters.MaximumPowerLevel);
        }

        public void SelfCalibrate(string source, SelfCalStepsToOmitParameters selfCalStepsToOmitParameters)
        {
            var session = _activeSessionManager.GetSessionForSource(source);
            session.Calibration.Self.SelfCalibrate();
        }

        /// <inheritdoc />
        public override void Close()
        {
            DriverOperationsStrategy.Close(_activeSessionManager);
        }

        public void CreateSessionForSource(SourceIdentificationInformation sourceIdInfo, SessionType preferredSessionType)
        {
            // Rejects a null source before the recovery-mode check or any strategy call.
            Verifier.VerifyArgumentIsNotNull(sourceIdInfo.Source, "sourceIdInfo.Source");

            // Recovery mode comes from the mode and status recorded before the latest
            // ConfigureMonitorMode call, not from the current state.
            var isRecoveryMode = _previousMonitorMode.IsWaitingForSessions(_previousDebugStatus);
            DriverOperationsStrategy.CreateSessionForSource(_activeSessionManager, sourceIdInfo, preferredSessionType, isRecoveryMode);
        }

        public void CloseSession(SourceIdentificationInformation sourceIdInfo)
        {
            // Both the hardware and the simulated session for the source are closed and removed,
            // one after the other.
            _activeSessionManager.CloseAndRemoveSession(sourceIdInfo.Source, SessionType.Hardware);
            _activeSessionManager.CloseAndRemoveSession(sourceIdInfo.Source, SessionType.Simulated);
        }

        public void ResetAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            // The driver call takes the context specifier before the attribute ID, the reverse of
            // this method's parameters.
            session.Utility.ResetAttribute(contextSpecifier, attributeId);
        }

        public void GetAttributeUserAuthored(IChannelParameters channelParameters, int attributeId,
            string contextSpecifier, out bool userAuthored)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.DriverDebug.GetAttributeAuthor(contextSpecifier, attributeId, out RfsgAttributeAuthor author);
            // True only when the driver names the user as the author; any other author yields
            // false.
            userAuthored = author == RfsgAttributeAuthor.User;
        }

        /// <summary>
        /// Each typed getter and setter below resolves the session for its source on every call, so
        /// a source without a session fails at the lookup, before any attribute access.
        /// </summary>
        public void GetDesiredDoubleAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out double value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.GetDesiredAttributeDouble(contextSpecifier, attributeId, out value);
        }

        public void GetDoubleAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out double value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.GetAttributeDouble(contextSpecifier, attributeId, out value);
        }

        public void GetDesiredBooleanAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out bool value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.GetDesiredAttributeBool(contextSpecifier, attributeId, out value);
        }

        public void GetBooleanAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out bool value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.GetAttributeBool(contextSpecifier, attributeId, out value);
        }

        public void GetDesiredIntegerAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out int value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.GetDesiredAttributeInt(contextSpecifier, attributeId, out value);
        }

        public void GetIntegerAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out int value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.GetAttributeInt(contextSpecifier, attributeId, out value);
        }

        public void GetDesiredLongAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out long value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.GetDesiredAttributeLong(contextSpecifier, attributeId, out value);
        }

        public void GetLongAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out long value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.GetAttributeLong(contextSpecifier, attributeId, out value);
        }

        public void GetDesiredStringAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out string value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.GetDesiredAttributeString(contextSpecifier, attributeId, out value);
        }

        public void GetStringAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out string value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.GetAttributeString(contextSpecifier, attributeId, out value);
        }

        /// <summary>
        /// Setters write through the session utility with the same context-then-ID order that the
        /// getters use.
        /// </summary>
        public void SetDoubleAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, double value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.SetAttributeDouble(contextSpecifier, attributeId, value);
        }

        public void SetBooleanAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, bool value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.SetAttributeBool(contextSpecifier, attributeId, value);
        }

        public void SetIntegerAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, int value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.SetAttributeInt(contextSpecifier, attributeId, value);
        }

        public void SetLongAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, long value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.SetAttributeLong(contextSpecifier, attributeId, value);
        }

        public void SetStringAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, string value)
        {
            var session = _activeSessionManager.GetSessionForSource(channelParameters.Source);
            session.Utility.SetAttributeString(contextSpecifier, attributeId, value);
        }

        public void GetAvailablePorts(string source, bool queryDesired, out string[] availablePorts)
        {
            // Stays an empty array when the driver returns a null or empty string. Otherwise the
            // string is split on commas with no trimming, so "a,b" gives two entries and "a, b"
            // gives "a" and " b".
            availablePorts = new string[0];
            string availablePortsString;
            var channelParameter = new BaseChannelParameters(source: source);
            if (queryDesired)
            {
                // The queryDesired flag picks the desired-value getter over the plain getter; both
                // use DefaultPort as the context.
                GetDesiredStringAttribute(channelParameter, AvailablePortsAttributeID, DefaultPort, out availablePortsString);
            }
            else
            {
                GetStringAttribute(channelParameter, AvailablePortsAttributeID, DefaultPort, out availablePortsString);
            }
            if (string.IsNullOrEmpty(availablePortsString))
            {
                return;
            }
            availablePorts = availablePortsString.Split(',');
        }

        public void GetSelectedPort(string source, bool queryDesired, out string portName)
        {
            var channelParameter = new BaseChannelParameters(source: source);
            if (queryDesired)
            {
                GetDesiredStringAttribute(channelParameter, SelectedPortsAttributeID, DefaultPort, out portName);
            }
            else
            {
                GetStringAttribute(channelParameter, SelectedPortsAttributeID, DefaultPort, out portName);
            }
        }

        public void SetSelectedPort(string source, string portName)
        {
            var session = _activeSessionManager.GetSessionForSource(source);
            // Set through the session's signal path property rather than through the attribute ID
            // that the getter reads.
            session.SignalPath.SelectedPorts = portName;
        }

        public void GetAvailablePaths(string source, bool queryDesired, out string[] availablePaths)
        {
            // Same parsing as GetAvailablePorts: empty or null gives an empty array, and anything
            // else is split on commas without trimming.
            availablePaths = new string[0];
            string availablePathsString;
            var channelParameter = new BaseChannelParameters(source: source);
            if (queryDesired)
            {
                GetDesiredStringAttribute(channelParameter, AvailablePathsAttributeID, DefaultPort, out availablePathsString);
            }
            else
            {
                GetStringAttribute(channelParameter, AvailablePathsAttributeID, DefaultPort, out availablePathsString);
            }
            if (string.IsNullOrEmpty(availablePathsString))
            {
                return;
            }
            availablePaths = availablePathsString.Split(',');
        }

        public void LoadDeembeddingTableFromFile(DeembeddingParameters deembeddingParameters, string source)
        {
            // The deembedding session is determined by the port that the deembedding guid refers to.
            try
            {
                // The steps run in order: create the table from the S2P file, configure its
                // interpolation, then select it. The interpolation call resolves the deembedding
                // for the same port again. Any exception, not only filtered ones, becomes a
                // warning notification, and steps that finished before the failure are not undone.
                var deembedding = GetPortIndexedDeembedding(source, deembeddingParameters.Port);
                deembedding.CreateDeembeddingSParameterTableS2pFile(deembeddingParameters.TableName,
                    deembeddingParameters.S2pFilePath, _sParameterOrientationValueConverter.ConvertValueToDriver(deembeddingParameters.SParameterOrientation));
                ConfigureDeembeddingInterpolation(deembeddingParameters, source);
                deembedding.DeembeddingSelectedTable = deembeddingParameters.TableName;
            }
            catch (Exception e)
            {
                var exceptionMessage = RF.Resources.Strings.LoadTableFromS2PFileWarning + Environment.NewLine + Environment.NewLine + e.Message;
                var warningNotification = NotificationFactory.AnnounceFromWarning(string.Empty, exceptionMessage, _instrumentNotificationCollection, NotificationIdentifier.IlwaveWarning);
                _instrumentNotificationCollection.Add(warningNotification);
            }
        }

        public void ConfigureDeembeddingInterpolation(DeembeddingParameters deembeddingParameters, string source)
        {
            // The deembedding session is determined by the port that the deembedding guid refers to.
            var deembedding = GetPortIndexedDeembedding(source, deembeddingParameters.Port);
            var tableName = deembeddingParameters.TableName;
            // An interpolation type outside the three handled cases leaves the table's
            // interpolation unchanged; only the linear case converts a format.
            switch (deembeddingParameters.InterpolationType)
            {
                case InterpolationType.Nearest:
                    deembedding.ConfigureDeembeddingTableInterpolationNearest(tableName);
                    break;
                case InterpolationType.Linear:
                    var format = _linearInterpolationFormatValueConverter.ConvertValueToDriver(deembeddingParameters.LinearInterpolationFormat);
                    deembedding.ConfigureDeembeddingTableInterpolationLinear(tableName, format);
                    break;
                case InterpolationType.Spline:
                    deembedding.ConfigureDeembeddingTableInterpolationSpline(tableName);
                    break;
                default:
                    break;
            }
        }

        public string GetDeembeddingSelectedTable(string source, string port, bool queryDesired)
        {
            // An invalid port is replaced by DefaultPort before the attribute is read, the same
            // fallback GetPortIndexedDeembedding applies.
            port = PortConfiguration.IsPortValid(port) ? port : DefaultPort;
            string deembeddingSelectedTable;
            var channelParameter = new BaseChannelParameters(source: source);
            if (queryDesired)
            {
                GetDesiredStringAttribute(channelParameter, DeembeddingSelectedTableAttributeID, port, out deembeddingSelectedTable);
            }
            else
            {
                GetStringAttribute(channelParameter, DeembeddingSelectedTableAttributeID, port, out deembeddingSelectedTable);
            }
            return deembeddingSelectedTable;
        }

        public void SetDeembeddingSelectedTable(string source, string port, string selectedTable)
        {
            var deembedding = GetPortIndexedDeembedding(source, port);
            deembedding.DeembeddingSelectedTable = selectedTable;
        }

        public DeembeddingType GetDeembeddingType(string source, string port, bool queryDesired)
        {
            port = PortConfiguration.IsPortValid(port) ? port : DefaultPort;
            int deembeddingType;
            var channelParameter = new BaseChannelParameters(source: source);
            if (queryDesired)
            {
                GetDesiredIntegerAttribute(channelParameter, DeembeddingTypeAttributeID, port, out deembeddingType);
            }
            else
            {
                GetIntegerAttribute(channelParameter, DeembeddingTypeAttributeID, port, out deembeddingType);
            }
            // The raw integer attribute is cast to the driver enum and then converted back to the
            // framework's deembedding type.
            return _deembeddingTypeValueConverter.ConvertValueFromDriver((RfsgDeembeddingType)deembeddingType);
        }

        public void SetDeembeddingType(string source, string port, DeembeddingType deembeddingType)
        {
            var deembedding = GetPortIndexedDeembedding(source, port);
            deembedding.DeembeddingType = _deembeddingTypeValueConverter.ConvertValueToDriver(deembeddingType);
        }

        public IEnumerable<string> GetDeembeddingTableNames(string source, string port, bool queryDesired)
        {
            // The driver fills the array through the ref argument for the resolved port's
            // deembedding.
            var deembeddingTableNames = Array.Empty<string>();
            var deembedding = GetPortIndexedDeembedding(source, port);
            deembedding.GetDeembeddingTableNames(ref deembeddingTableNames);
            return deembeddingTableNames;
        }

        public void CloseHardwareSessions()
        {
            // Calls Close on each hardware session without removing it from the manager, unlike
            // CloseSession.
            foreach (var session in _activeSessionManager.HardwareSessions)
            {
                session.Close();
            }
        }

        public void ConfigureMonitorMode(MonitorMode newMonitorMode, IEnumerable<string> activeSources)
        {
            // The snapshot must be taken before ChangeMonitorMode; CreateSessionForSource later
            // reads it as the previous state.
            _previousMonitorMode = _debugStateMachine.MonitorMode;
            _previousDebugStatus = _debugStateMachine.DebugStatus;

            _debugStateMachine.ChangeMonitorMode(newMonitorMode);
            // The strategy is chosen after the mode change, so it reflects the new mode and
            // status.
            DriverOperationsStrategy.ConfigureMonitorMode(_activeSessionManager, activeSources);
        }

        public void QueryMonitorMode(ref MonitorMode newMonitorMode, out DebugStatus newDebugStatus)
        {
            // When we query monitor mode, we are also supposed to change it 
            // to make sure it is still valid, even if it is the same mode instance.
            newMonitorMode = _debugStateMachine.MonitorMode;
            _debugStateMachine.ChangeMonitorMode(newMonitorMode);

            // The state machine may settle on a different mode or status when the current mode is
            // reapplied, so both are read again after the change.
            newMonitorMode = _debugStateMachine.MonitorMode;
            newDebugStatus = _debugStateMachine.DebugStatus;
        }

        public MonitorModeExceptionFlags GetFlagsForMonitorModeException(Exception e)
        {
            return e.GetFlagsForMonitorModeException();
        }

        public bool DeviceStateChanged()
        {
            // The control-mode flag is computed from the current mode and status and passed to the
            // manager's session-state check.
            bool isInControlMode = MonitorMode.IsControlMode(_debugStateMachine.DebugStatus);
            return _activeSessionManager.HasSessionStateChanged(isInControlMode);
        }

        public bool HasActiveHardwareSessions => _activeSessionManager.HardwareSessions.Any();

        public bool TryRequestDebuggingPrivilege(MonitorMode debugPrivilege)
        {
            // Returns false without any hardware sessions, so the request counts as granted only
            // when at least one session received it.
            if (!HasActiveHardwareSessions)
            {
                return false;
            }

            try
            {
                // Requests the privilege on each hardware session in turn. A catchable failure
                // returns false, although earlier sessions in the loop have already been sent the
                // request.
                foreach (var session in _activeSessionManager.HardwareSessions)
                {
                    session.DriverDebug.RequestPrivilege(_debugPrivilegeValueConverter.ConvertValueToDriver(debugPrivilege));
                }
                return true;

            }
            catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
            {
                return false;
            }
        }

        public bool QueryChannelEnabled(string sourceName)
        {
            // Returns false when there are no hardware or simulated sessions at all, before any
            // strategy is consulted.
            if (!_activeSessionManager.SessionCollection.Any(SessionType.Hardware | SessionType.Simulated))
            {
                return false;
            }
            return DriverOperationsStrategy.QueryChannelEnabled(_activeSessionManager, sourceName);
        }

        public bool ShouldStartAfterMonitorModeChange(IEnumerable<string> activeSources)
        {
            return DriverOperationsStrategy.ShouldStartAfterMonitorModeChange(_activeSessionManager, activeSources);
        }

        public bool HasActiveSessions(IEnumerable<string> activeSources)
        {
            // Only hardware sessions count, and an empty source list returns true because All is
            // vacuously satisfied.
            return activeSources.All(source => _activeSessionManager.SessionCollection.ContainsSession(source, SessionType.Hardware));
        }

        private RfsgGenerationStatus CheckGenerationStatus(SourceIdentificationInformation sourceIdInfo)
        {
            var session = _activeSessionManager.GetSessionForSource(sourceIdInfo.Source);
            return session.CheckGenerationStatus();
        }

        private RfsgChannelBasedDeembedding GetPortIndexedDeembedding(string source, string port)
        {
            var session = _activeSessionManager.GetSessionForSource(source);
            // An invalid port falls back to DefaultPort, and the session's deembedding collection
            // is indexed by the resulting string.
            if (!PortConfiguration.IsPortValid(port))
            {
                port = DefaultPort;
            }
            return session.Deembedding[port];
        }

        private RfsgSelfCalibrationSteps GetStepsToOmit(SelfCalStepsToOmitParameters selfCalStepsToOmitParameters)
        {
            // Each true flag adds one driver step with a bitwise OR; for example,
            // PowerLevelAccuracy and SynthesizerAlignment both true give those two bits and no
            // others, while all false gives None. ImageSuppression maps to RfAlignment.
            var selfCalSteps = RfsgSelfCalibrationSteps.None;

            if (selfCalStepsToOmitParameters.LOSelfCalSupported)
            {
                selfCalSteps |= RfsgSelfCalibrationSteps.LocalOscillatorAlignment;
            }

            if (selfCalStepsToOmitParameters.PowerLevelAccuracy)
            {
                selfCalSteps |= RfsgSelfCalibrationSteps.PowerLevelAccuracy;
            }

            if (selfCalStepsToOmitParameters.ResidualLOPower)
            {
                selfCalSteps |= RfsgSelfCalibrationSteps.ResidualLocalOscillatorPower;
            }

            if (selfCalStepsToOmitParameters.ImageSuppression)
            {
                selfCalSteps |= RfsgSelfCalibrationSteps.RfAlignment;
            }

            if (selfCalStepsToOmitParameters.SynthesizerAlignment)
            {
                selfCalSteps |= RfsgSelfCalibrationSteps.SynthesizerAlignment;
            }

            return selfCalSteps;
        }

        private void ClearWaveform(string source, string waveformName)
        {
            var session = _activeSessionManager.GetSessionForSource(source);
            // Throws on a failed lookup or clear, which TryClearWaveform turns into a false
            // result.
            session.Arb.ClearWaveform(waveformName);
        }
    }
}
