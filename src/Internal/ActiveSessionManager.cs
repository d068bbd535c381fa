/*
 * Owns the RFSG driver sessions opened for each source, kept in a DriverSessionCollection keyed by
 * source name and session type. CreateSessionIfNecessaryForStandaloneMode first discards a
 * hardware session that fails an Abort probe. It then opens a hardware or simulated session,
 * applies this class's attribute defaults and imports any stored configuration. Debug mode opens
 * debug-only hardware sessions for monitorable sources, and HasSessionStateChanged reports when
 * these drift from what the driver reports. Stored configuration text lives in one per-source
 * dictionary that export fills and import replaces. Every session opened here forwards driver
 * warnings as notifications until it is disposed.
 */
using NationalInstruments;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.ModularInstruments.NIRfsg;
using NationalInstruments.ModularInstruments.NIRfsg.Restricted;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
  /// <summary>
  /// Manages HW and simulated sessions
  /// </summary>
  internal sealed class ActiveSessionManager
  {
    private readonly IDeviceManager _deviceManager;
    private readonly ISessionCreationStrategy _sessionCreationStrategy;
    private readonly MIDriverUtility _driverUtility;
    private readonly IInstrumentNotificationCollection _notificationCollection;
    /// <summary>
    /// Set when a debug check removes the last hardware session. HasSessionStateChanged reports
    /// true once for it and then clears it.
    /// </summary>
    private bool _notifyAllSessionsClosedFlag;
    /// <summary>
    /// Appended to every option string built here, after the mode-specific part and before any
    /// channel suffix.
    /// </summary>
    private const string SessionClientName = ";SessionClientName:RFSG in InstrumentStudio";
    /// <summary>
    /// The sources tracked for the SFP instance. HasSessionStateChanged checks only these sources
    /// against the driver's monitorable state.
    /// </summary>
    private readonly IList<string> _sourcesInSfpInstance = new List<string>();

    /// <summary>
    /// Maps each source name to configuration text. An entry is removed after an import attempt on
    /// a session for that source, so each stored configuration is applied at most once.
    /// </summary>
    private IDictionary<string, string> _configurationForSourceName = new Dictionary<string, string>();

    public DriverSessionCollection<ModularInstruments.NIRfsg.NIRfsg> SessionCollection { get; } =
      new DriverSessionCollection<ModularInstruments.NIRfsg.NIRfsg>();

    public ActiveSessionManager(IDeviceManager deviceManager, MIDriverUtility driverUtility, ISessionCreationStrategy sessionCreationStrategy, IInstrumentNotificationCollection notificationCollection)
    {
      _deviceManager = deviceManager;
      _driverUtility = driverUtility;
      // Obtained once per manager from the shared generator and built into every standalone option
      // string.
      UniqueSessionIdentifier = SessionIdentifierGenerator.Instance.GetUniqueIdentifier();
      _sessionCreationStrategy = sessionCreationStrategy;
      _notificationCollection = notificationCollection;
    }
    public int UniqueSessionIdentifier { get; }

    /// <summary>
    /// Set by ExportConfiguration from the generatedBy.version value of the first stored
    /// configuration, or empty when nothing is stored.
    /// </summary>
    public string ConfigurationDriverVersion { get; private set; }

    /// <summary>
    /// Distinct keeps a session stored under more than one source name from being visited twice.
    /// </summary>
    public IEnumerable<ModularInstruments.NIRfsg.NIRfsg> ActiveSessions =>
      SessionCollection.GetDictionaryForSessionType(SessionType.Active).Values.Distinct();

    public IReadOnlyDictionary<string, ModularInstruments.NIRfsg.NIRfsg> ActiveSessionForSourceName =>
      SessionCollection.GetDictionaryForSessionType(SessionType.Active);

    public IEnumerable<ModularInstruments.NIRfsg.NIRfsg> HardwareSessions =>
      SessionCollection.GetDictionaryForSessionType(SessionType.Hardware).Values.Distinct();

    /// <summary>
    /// Hardware sessions first, then simulated ones. Stop, Close and DisableOutput act on this set
    /// rather than on ActiveSessions.
    /// </summary>
    private IEnumerable<ModularInstruments.NIRfsg.NIRfsg> AllSessions =>
      SessionCollection.GetDictionaryForSessionType(SessionType.Hardware).Values.Distinct()
        .Concat(SessionCollection.GetDictionaryForSessionType(SessionType.Simulated).Values.Distinct());
    
    public void Start()
    {
      foreach (var rfsgSession in ActiveSessions)
      {
        // Sessions that are already generating are skipped, so calling Start again does not
        // re-initiate them.
        if (rfsgSession.CheckGenerationStatus() != RfsgGenerationStatus.InProgress)
        {
          rfsgSession.Initiate();
        }
      }
    }

    public void Stop()
    {
      foreach (var rfsgSession in AllSessions)
      {
        try
        {
          // Abort errors are swallowed so that one failing session does not keep the remaining
          // sessions from being aborted.
          rfsgSession.Abort();
        }
        catch (Exception)
        {
        }
      }
    }

    public void Close()
    {
      foreach (var rfsgSession in AllSessions)
      {
        DisposeSession(rfsgSession);
      }
      // ToList takes a snapshot of the keys, so clearing entries does not disturb the enumeration.
      foreach (var source in SessionCollection.GetDictionaryForSessionType(SessionType.Active).Keys.ToList())
      {
        SessionCollection.Clear(source);
      }
    }
    
    public void CloseAndRemoveSession(string sourceName, SessionType sessionType)
    {
      // Does nothing when no session exists for that source and type, so repeated calls are
      // harmless.
      if (SessionCollection.ContainsSession(sourceName, sessionType))
      {
        DisposeSession(SessionCollection[sourceName, sessionType]);
        SessionCollection.RemoveSession(sourceName, sessionType);
      }
    }

    public ModularInstruments.NIRfsg.NIRfsg GetSessionForSource(string source)
    {
      return SessionCollection[source, SessionType.Active];
    }

    public IEnumerable<string> GetSessionSourceList()
    {
      var sessionSourceForDropDown = new List<string>();
      foreach (var (key, _) in SessionCollection.GetDictionaryForSessionType(SessionType.Active))
      {
        sessionSourceForDropDown.Add(key);
      }
      return sessionSourceForDropDown;
    }
    
    public void CreateSessionIfNecessaryForStandaloneMode(SourceIdentificationInformation sourceIdInfo,
      SessionType preferredSessionType, bool importConfiguration)
    {
      // Runs first so that a hardware session that no longer survives an Abort is replaced below
      // instead of being reused.
      RemoveAndDisposeHardwareSessionIfInvalid(sourceIdInfo);

      // An existing session of the preferred type is reused as is, and no configuration is
      // imported into it again.
      if (SessionCollection.ContainsSession(sourceIdInfo.Source, preferredSessionType))
      {
        return;
      }

      // Hardware-only types open a real device session; every other type gets a simulated session.
      if (preferredSessionType.IsHardwareOnly())
      {
        CreateHardwareSession(sourceIdInfo, importConfiguration);
      }
      else
      {
        CreateSimulatedSession(sourceIdInfo, importConfiguration);
      }
    }


    public void CreateDebugSessionForActiveSources(IEnumerable<string> activeSources)
    {
      foreach (var source in activeSources)
      {
        CreateSessionForDebugMode(source);
      }
    }
    
    public void ClearAllSessions()
    {
      // Only hardware and simulated entries are closed here, each through CloseAndRemoveSession.
      var sessionTypesAffectedByCommit = new List<SessionType> {SessionType.Hardware, SessionType.Simulated};
      foreach (var sessionType in sessionTypesAffectedByCommit)
      {
        // The keys are copied first because CloseAndRemoveSession removes entries from this
        // dictionary.
        foreach (var source in SessionCollection.GetDictionaryForSessionType(sessionType).Keys.ToList())
        {
          CloseAndRemoveSession(source, sessionType);
        }
      }

      // The SFP source list is also emptied, so HasSessionStateChanged has nothing to compare
      // until UpdateSourcesInSfpInstance is called again.
      _sourcesInSfpInstance.Clear();
    }
    
    public void UpdateSourcesInSfpInstance(IEnumerable<string> sourcesInSfp)
    {
      // Replaces the tracked list rather than merging into it.
      _sourcesInSfpInstance.Clear();
      EnumerableHelper.AddRange(_sourcesInSfpInstance, sourcesInSfp);
    }

    public bool SessionExistsForSourceInStandaloneMode(string sourceName)
    {
      return SessionCollection.ContainsSession(sourceName, SessionType.Active);
    }

    /// <summary>
    /// Debug sessions are created when instruments are enumerated. They need to be updated (removed or recreated)
    /// when the source is not monitorable (sourcesInDebugMode might be empty depending on SFP instance being tracked)
    /// or the session state has changed. If the session state (sources in debug mode) does not exist in the
    /// SessionCollection, a debug session (hardware only) needs to be created  
    /// </summary>
    /// <param name="sourceName">Source</param>
    /// <returns> True/False - Whether a debug session exists for the source </returns>
    public bool SessionExistsForSourceInDebugMode(string sourceName)
    {
      var sessionExists = SessionCollection.ContainsSession(sourceName, SessionType.Hardware);
      if (!sessionExists)
      {
        return false;
      }
      // Once the source stops being monitorable, the stale session is disposed and removed.
      var sourceStillInDebugMode = _driverUtility.IsSessionMonitorable(sourceName, null);
      if (sourceStillInDebugMode)
      {
        return true;
      }

      // When this removes the last hardware session, the flag makes the next
      // HasSessionStateChanged call report a change, even if no source mismatch remains for it to
      // find.
      CloseAndRemoveSession(sourceName, SessionType.Hardware);
      if (SessionCollection.GetDictionaryForSessionType(SessionType.Hardware).Count == 0)
      {
        _notifyAllSessionsClosedFlag = true;
      }
      return false;
    }

    public bool HasSessionStateChanged(bool isControlMode)
    {
      // The flag fires only once: it is cleared as soon as it is reported.
      if (_notifyAllSessionsClosedFlag)
      {
        _notifyAllSessionsClosedFlag = false;
        return true;
      }

      foreach (var sourceName in _sourcesInSfpInstance)
      {
        var sourceInDebugMode = _driverUtility.IsSessionMonitorable(sourceName, null);
        var sessionExistsInHardware = SessionCollection.ContainsSession(sourceName, SessionType.Hardware);
        // XOR is true in either mismatch: a monitorable source with no hardware session, or a
        // hardware session for a source that is no longer monitorable.
        if (sourceInDebugMode ^ sessionExistsInHardware)
        {
          return true;
        }

        // In control mode a debug session must hold driver-change privilege, otherwise the state
        // counts as changed.
        if (sessionExistsInHardware && isControlMode)
        {
          SessionCollection[sourceName].DriverDebug
            .GetPrivilegeLevel(out var currentPrivilegeLevel);
          if (currentPrivilegeLevel != PrivilegeLevel.DebugWithDriverChanges)
          {
            return true;
          }
        }
      }

      return false;
    }

    public bool SessionCollectionContainsSessionWithSourceAndType(SourceIdentificationInformation sourceIdInfo, SessionType sessionType)
    {
      return SessionCollection.ContainsSession(sourceIdInfo.Source, sessionType);
    }
    
    public void Commit()
    {
      // Each distinct active session is committed once.
      foreach (var session in ActiveSessions)
      {
        session.Utility.Commit();
      }
    }

    public void Reset()
    {
      foreach (var session in ActiveSessions)
      {
        // Routes are left out of the reset. The overriding defaults are applied again afterwards,
        // so output stays disabled and the power level type stays at peak power.
        session.Utility.ResetWithOptions(RfsgResetStepsToOmit.Routes);
        ConfigureAttributesThatOverrideDriverDefault(session);
      }
    }

    public void RenameConfiguration(string oldDeviceName, string newDeviceName)
    {
      // Both device names become source names with an empty channel, so only the device-level
      // entry moves. The lookup throws when nothing is stored under the old name, and Add throws
      // if the new name already has an entry.
      string oldDeviceNameSourceName = StringExtensions.GetSourceNameForDeviceNameAndChannelName(oldDeviceName, string.Empty);
      string newDeviceNameSourceName = StringExtensions.GetSourceNameForDeviceNameAndChannelName(newDeviceName, string.Empty);
      var config = _configurationForSourceName[oldDeviceNameSourceName];
      _configurationForSourceName.Remove(oldDeviceNameSourceName);
      _configurationForSourceName.Add(newDeviceNameSourceName, config);
    }

    public void DisableOutput()
    {
      foreach (var session in AllSessions)
      {
        session.RF.OutputEnabled = false;
      }
    }
    
    public string ExportConfiguration()
    {
      // Each active source's exported buffer overwrites its entry. Entries for sources without an
      // active session stay in the dictionary and are exported as well.
      foreach (var (source, session) in ActiveSessionForSourceName)
      {
        session.Utility.ExportConfigurationBuffer(string.Empty, out var configuration);
        _configurationForSourceName[source] = configuration;
      }
      // Only the first entry's version is read, and it stands for every entry in the collection.
      ConfigurationDriverVersion = _configurationForSourceName.Any() ? GetDriverVersionFromConfiguration(_configurationForSourceName.First().Value) : string.Empty;
      return DriverConfigurationJsonConverter.GetConfigurationCollection(_configurationForSourceName);
    }
    
    public void ImportConfiguration(string configurationCollection)
    {
      // Empty text leaves the stored configurations unchanged.
      if (configurationCollection.Length == 0)
      {
        return;
      }
      // Replaces the whole dictionary, then applies entries only to sources that already have an
      // active session. Entries for other sources stay until a session is created for that source.
      _configurationForSourceName = DriverConfigurationJsonConverter.GetConfigurationForSourceNameDictionary(configurationCollection);
      foreach(var(source, session) in ActiveSessionForSourceName)
      {
        ImportConfigurationForSession(session, source, true);
      }
    }
    
    /// <summary>
    /// Abort serves as a probe: any exception marks the session as unusable. The probe also stops
    /// generation on a session that is still valid.
    /// </summary>
    private static bool IsSessionValid(ModularInstruments.NIRfsg.NIRfsg session)
    {
      try
      {
        session.Abort();
        return true;
      }
      catch
      {
        return false;
      }
    }
    
    private static string GetDriverVersionFromConfiguration(string configuration)
    {
      if (string.IsNullOrEmpty(configuration))
      {
        return string.Empty;
      }

      // Reads the nested generatedBy.version key and falls back to an empty string when it is
      // absent.
      return new JsonParser(configuration).TryGetValueForKeyOrDefault("generatedBy.version", string.Empty);
    }
    
    private static void ConfigureAttributesThatOverrideDriverDefault(ModularInstruments.NIRfsg.NIRfsg session)
    {
      // These defaults are applied before any configuration import, so an imported configuration
      // can still change them.
      session.RF.OutputEnabled = false;
      session.RF.PowerLevelType = RfsgRFPowerLevelType.PeakPower;
    }

    private void ImportConfigurationForSession(ModularInstruments.NIRfsg.NIRfsg rfsgSession, string source, bool importConfiguration)
    {
      // With nothing stored for this source, there is nothing to import or remove.
      if (!_configurationForSourceName.TryGetValue(source, out var configuration))
      {
        return;
      }

      // When importConfiguration is false, the stored entry is still removed below without being
      // applied.
      if (importConfiguration)
      {
        try
        {
          rfsgSession.Utility.ImportConfigurationBuffer(string.Empty, configuration);
        }
        catch (Exception exception) when (ExceptionHelper.ShouldExceptionBeCaught(exception))
        {
          // A configuration the driver rejects is removed before the exception is rethrown, so it
          // is not tried again on the next session.
          _configurationForSourceName.Remove(source);
          throw;
        }

        // After the import, the first waveform name the session reports becomes the selected
        // waveform. With no waveforms, the selection is left as it was.
        string[] waveformNames = Array.Empty<string>();
        rfsgSession.Arb.GetWaveformNames(ref waveformNames);
        if (waveformNames.Any())
        {
          rfsgSession.Arb.SelectedWaveform = waveformNames[0];
        }
      }
      _configurationForSourceName.Remove(source);
    }

    /// <summary>
    /// The new session is released before a failing import goes on, so no handle is left open.
    /// </summary>
    private void ImportConfigurationForNewSession(ModularInstruments.NIRfsg.NIRfsg session, string source, bool importConfiguration)
    {
      try
      {
        ImportConfigurationForSession(session, source, importConfiguration);
      }
      catch
      {
        // Disposing here also detaches the warning handler before the original exception continues
        // to the caller.
        DisposeSession(session);
        throw;
      }
    }

    private void DisposeSession(ModularInstruments.NIRfsg.NIRfsg session)
    {
      try
      {
        try
        {
          // Abort and unsubscribing run first. Dispose runs even if they throw, and the outer
          // catch swallows every exception, so disposal never throws to the caller.
          session.Abort();
          session.DriverOperation.Warning -= OnWarning;
        }
        finally
        {
          session.Dispose();
        }
      }
      catch
      {
      }
    }

    private ModularInstruments.NIRfsg.NIRfsg InitializeSession(string deviceName, string optionString = "")
    {
      var session = new ModularInstruments.NIRfsg.NIRfsg(deviceName, false, false, optionString);
      // The warning handler is attached here and detached only in DisposeSession.
      session.DriverOperation.Warning += OnWarning;
      return session;
    }

    private void OnWarning(object sender, RfsgWarningEventArgs e)
    {
      // Each driver warning becomes a DriverWarning notification that carries the driver's message
      // and code.
      var notification = NotificationFactory.AnnounceFromWarning(string.Empty, e.Message, _notificationCollection, NotificationIdentifier.DriverWarning, e.Code);
      _notificationCollection.Add(notification);
    }

    private void CreateHardwareSession(SourceIdentificationInformation sourceIdInfo, bool importConfiguration)
    {
      string source = sourceIdInfo.Source;
      string deviceName = source.GetDeviceNameFromChannelSource();

      // Remote servers never get a custom bitfile; for local servers the bitfile comes from a
      // preference tied to the device model.
      var customBitfile = sourceIdInfo.Server.IsRemote ? "" : GetCustomBitfile(sourceIdInfo);

      try
      {
        string optionString = GetStandaloneOptionString(customBitfile, deviceName);
        InitializeHardwareSession(deviceName, optionString, source, importConfiguration);
        if (!string.IsNullOrEmpty(customBitfile))
        {
          AddCustomBitfileMessageNotification(customBitfile);
        }
      }
      catch (Exception e)
      {
        // Only these two codes in the error message trigger a second attempt without the custom
        // bitfile, followed by a warning; any other error propagates.
        if (e.Message.Contains("-63101") || e.Message.Contains("-61070"))
        {
          InitializeHardwareSessionWithoutBitfileAfterLoadingCustomBitfileFailed(deviceName, source, importConfiguration);
          AddCustomBitfileWarningNotification(customBitfile);
        }
        else
        {
          throw;
        }
      }
    }

    private string GetCustomBitfile(SourceIdentificationInformation sourceIdInfo)
    {
      // The preference name comes from the model name of the source's device capabilities. The
      // cast throws if those capabilities are not this driver's DeviceCapabilities.
      var preferenceName = RF.Attributes.BitfileAttribute.GetPreferenceName(((DeviceCapabilities)_deviceManager.GetDeviceCapabilitiesForSource(sourceIdInfo)).ModelName);
      // The empty default means no custom bitfile is used.
      return PreferencesHelper.GetPreference<string>(null, preferenceName, string.Empty);
    }

    private string GetStandaloneOptionString(string customBitfile,  string deviceName)
    {
      //Changing UniqueSessionIdentifier would affect the standalone session range used in other instruments, creating an isolated option string
      var optionString = string.IsNullOrEmpty(customBitfile) ? 
        DriverSessionOptionStringCreationUtility.GetOptionStringForStandaloneSession(UniqueSessionIdentifier, _sessionCreationStrategy) : 
        DriverSessionOptionStringCreationUtility.GetOptionStringForStandaloneSessionWithCustomBitfile(UniqueSessionIdentifier, _sessionCreationStrategy, customBitfile);
      optionString += SessionClientName;

      // For example, for a device name containing "5860", the option string ends with the client
      // name followed by ";channel:0".
      if (deviceName.Contains("5860"))
      {
        optionString += ";channel:0";
      }
      return optionString;
    }

    private void InitializeHardwareSession(string deviceName, string optionString, string source,
      bool importConfiguration)
    {
      // The session is opened, given the defaults and imported into before it is added, so a
      // failed import never leaves a session in the collection.
      var session = InitializeSession(deviceName, optionString);
      ConfigureAttributesThatOverrideDriverDefault(session);
      ImportConfigurationForNewSession(session, source, importConfiguration);
      SessionCollection.AddSession(source, SessionType.Hardware, session);
    }

    private void InitializeHardwareSessionWithoutBitfileAfterLoadingCustomBitfileFailed(string deviceName, string source, bool importConfiguration)
    {
      // Takes the same path with an empty bitfile, so the plain standalone option string is used.
      var optionString = GetStandaloneOptionString("", deviceName);
      InitializeHardwareSession(deviceName, optionString, source, importConfiguration);
    }

    private void AddCustomBitfileMessageNotification(string customBitfile)
    {
      var title =
        string.Format(RF.Resources.Strings.LoadingCustomBitfileSucceededMessageTitle,
          customBitfile);
      // The body repeats the title, then gives the bitfile update instructions on a new line.
      var notification = NotificationFactory.AnnounceMessage(title,
        title + "\n" +
        RF.Resources.Strings.HowToUpdateBitfileMessage,
        _notificationCollection);
      _notificationCollection.Add(notification);
    }

    private void AddCustomBitfileWarningNotification(string customBitfile)
    {
      var title =
        string.Format(RF.Resources.Strings.LoadingCustomBitfileFailedWarningTitle,
          customBitfile);
      // Uses NotificationIdentifier.None, unlike driver warnings, which use DriverWarning.
      var notification = NotificationFactory.AnnounceFromWarning(title,
        $"{title} {RF.Resources.Strings.LoadingCustomBitfileFailedWarningMessage}\n" +
        $"{RF.Resources.Strings.HowToUpdateBitfileMessage}", _notificationCollection,
        NotificationIdentifier.None);
      _notificationCollection.Add(notification);
    }

    private void CreateSimulatedSession(SourceIdentificationInformation sourceIdInfo, bool importConfiguration)
    {
      var deviceIdInfo =
        new DeviceIdentificationInformation(sourceIdInfo.Source.GetDeviceNameFromChannelSource(),
          sourceIdInfo.ProductIdentifier);
      var deviceInformation = _deviceManager.GetDeviceInformation(deviceIdInfo);
      var deviceModel = deviceInformation.ProductName;
      // The cast throws if the device capabilities are not the RFSigGen capabilities type.
      var setup = ((RFSigGen.IDeviceCapabilities) deviceInformation.DeviceCapabilities).SimulationSetup;
      // SimulationSetup property could potentially return an empty string. However, passing an empty setup string to the simulated session
      //is allowed in the constructor and would behave in the same way as specifying default setup for the device.
      var optionString = DriverSessionOptionStringCreationUtility.GetOptionStringForSimulatedSessionWithAdditionalSetup(deviceModel, setup);
      optionString += SessionClientName;
      //Simulated sessions with the same resource string would be rejected for opening at once, so the prepended source name guarantees a unique resource string.
      //Ex. for sim device with same resource string, the second simulated session fails with below error:
      //Failed to execute NI-RFSG niRFSG_init: 88900172
      //NI-5842 is not installed in PXI10::CHASSIS1::SLOT18.
      //Please make sure the NI-5842 is working properly.
      //May need to manually override resource string to force the driver use simulation instead of physical device in this case (device model set to simulate mode by VISA)
      var deviceName = sourceIdInfo.Source.GetDeviceNameFromChannelSource() + Guid.NewGuid();
      // For example, device "Dev1" becomes "Dev1" followed by the new GUID in its default
      // hyphenated form.
      var session = InitializeSession(deviceName, optionString);
      ConfigureAttributesThatOverrideDriverDefault(session);
      ImportConfigurationForNewSession(session, sourceIdInfo.Source, importConfiguration);
      // Stored under the caller's source name, not under the GUID-suffixed device name.
      SessionCollection.AddSession(sourceIdInfo.Source, SessionType.Simulated, session);
    }

    private void CreateSessionForDebugMode(string sourceName)
    {
      // Sources the driver does not report as monitorable get no session and raise no error.
      if (_driverUtility.IsSessionMonitorable(sourceName))
      {
        ModularInstruments.NIRfsg.NIRfsg session = null;
        try
        {
          var deviceName = sourceName.GetDeviceNameFromChannelSource();
          var optionString = DriverSessionOptionStringCreationUtility.GetOptionStringForDebugSession();
          optionString += SessionClientName;
          session = InitializeSession(deviceName, optionString);
          // Only DebugOnly is requested; in control mode, HasSessionStateChanged treats any
          // privilege other than DebugWithDriverChanges as a change.
          session.DriverDebug.RequestPrivilege(PrivilegeLevel.DebugOnly);
          // Debug sessions are stored under the Hardware type, so the hardware-session checks
          // elsewhere also cover them.
          SessionCollection.AddSession(sourceName, SessionType.Hardware, session);
        }
        catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
        {
          // No need to notify user on failure, instruments will be unavailable in UI. A session
          // opened before the failure is released.
          if (session != null)
          {
            DisposeSession(session);
          }
        }
      }
    }

    private void RemoveAndDisposeHardwareSessionIfInvalid(SourceIdentificationInformation sourceIdInfo)
    {
      if (SessionCollection.ContainsSession(sourceIdInfo.Source, SessionType.Hardware))
      {
        var existingSession = SessionCollection[sourceIdInfo.Source, SessionType.Hardware];
        // A hardware session that fails the Abort probe is disposed and removed, so the caller
        // then opens a new one.
        if (!IsSessionValid(existingSession))
        {
          DisposeSession(existingSession);
          SessionCollection.RemoveSession(sourceIdInfo.Source, SessionType.Hardware);
        }
      }
    }
  }
}
