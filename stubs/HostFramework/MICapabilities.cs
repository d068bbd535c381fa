// Stand-in for the host framework's common driver layer (MICapabilities.Common.Internal): the base
// classes a driver plug-in derives from, the session bookkeeping and option strings, the utility
// that asks the driver which sessions are open, and the JSON and property-bag helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.RFSigGen;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.Hardware;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportDriverFactoryAttribute : Attribute
    {
        public ExportDriverFactoryAttribute(string driverGroupId, string driverName, string minimumVersion, string runtimeProvider,
            bool supportsOfflineDevices, string[] registryLocations)
        {
            DriverGroupId = driverGroupId;
            DriverName = driverName;
            MinimumVersion = minimumVersion;
            RuntimeProvider = runtimeProvider;
            SupportsOfflineDevices = supportsOfflineDevices;
            RegistryLocations = registryLocations;
        }

        public string DriverGroupId { get; }

        public string DriverName { get; }

        public string MinimumVersion { get; }

        public string RuntimeProvider { get; }

        public bool SupportsOfflineDevices { get; }

        public string[] RegistryLocations { get; }
    }

    public interface IDriverUtility
    {
        string DriverGroupId { get; }
    }

    public interface ISessionCreationStrategy
    {
        string SessionPriority { get; }
    }

    public delegate int OpenSessionsInformationQuery(string resourceName, byte[] json, ulong bufferSize, out ulong bufferSizeNeeded);

    /// <summary>
    /// The host's utility for one driver group: session-creation strategies, and whether another
    /// program holds a session that can be monitored, asked of the driver through the delegate.
    /// </summary>
    public sealed class MIDriverUtility : IDriverUtility
    {
        private readonly OpenSessionsInformationQuery _getOpenSessionsInformation;

        public MIDriverUtility(OpenSessionsInformationQuery getOpenSessionsInformation, string driverGroupId)
        {
            _getOpenSessionsInformation = getOpenSessionsInformation;
            DriverGroupId = driverGroupId;
        }

        public string DriverGroupId { get; }

        public ISessionCreationStrategy GetSessionCreationStrategy(bool shouldCreateHigherPrioritySessions)
        {
            return new SessionCreationStrategy(shouldCreateHigherPrioritySessions ? "High" : "Normal");
        }

        /// <summary>
        /// True when the driver reports an open session on the source's device (or on the
        /// resource given).
        /// </summary>
        public bool IsSessionMonitorable(string sourceName, string resourceName = null)
        {
            resourceName ??= sourceName.GetDeviceNameFromChannelSource();
            if (_getOpenSessionsInformation(resourceName, null, 0, out var bufferSizeNeeded) < 0)
            {
                return false;
            }
            var json = new byte[bufferSizeNeeded];
            if (_getOpenSessionsInformation(resourceName, json, bufferSizeNeeded, out bufferSizeNeeded) < 0)
            {
                return false;
            }
            return JArray.Parse(Encoding.UTF8.GetString(json).TrimEnd('\0')).Count > 0;
        }

        private sealed class SessionCreationStrategy : ISessionCreationStrategy
        {
            public SessionCreationStrategy(string sessionPriority)
            {
                SessionPriority = sessionPriority;
            }

            public string SessionPriority { get; }
        }
    }

    /// <summary>
    /// Option strings: "Simulate=1" for simulated sessions, and a DriverSetup of ';'-separated
    /// key:value pairs.
    /// </summary>
    public static class DriverSessionOptionStringCreationUtility
    {
        public static string GetOptionStringForStandaloneSession(int uniqueSessionIdentifier, ISessionCreationStrategy sessionCreationStrategy)
        {
            return $"DriverSetup=SessionIdentifier:{uniqueSessionIdentifier};SessionPriority:{sessionCreationStrategy.SessionPriority}";
        }

        public static string GetOptionStringForStandaloneSessionWithCustomBitfile(int uniqueSessionIdentifier, ISessionCreationStrategy sessionCreationStrategy, string customBitfile)
        {
            return GetOptionStringForStandaloneSession(uniqueSessionIdentifier, sessionCreationStrategy) + ";Bitfile:" + customBitfile;
        }

        public static string GetOptionStringForDebugSession()
        {
            return "DriverSetup=DebugSession:1";
        }

        public static string GetOptionStringForSimulatedSessionWithAdditionalSetup(string deviceModel, string setup)
        {
            return $"Simulate=1, DriverSetup=Model:{deviceModel}" + (string.IsNullOrEmpty(setup) ? string.Empty : ";" + setup);
        }
    }

    public sealed class SessionIdentifierGenerator
    {
        private int _lastIdentifier;

        public static SessionIdentifierGenerator Instance { get; } = new SessionIdentifierGenerator();

        public int GetUniqueIdentifier() => Interlocked.Increment(ref _lastIdentifier);
    }

    /// <summary>
    /// Sessions per source and type. The Active entry of a source is the session added last for
    /// it; a missing entry reads as null.
    /// </summary>
    public sealed class DriverSessionCollection<T> where T : class
    {
        private readonly Dictionary<SessionType, Dictionary<string, T>> _sessions = new Dictionary<SessionType, Dictionary<string, T>>
        {
            [SessionType.Hardware] = new Dictionary<string, T>(),
            [SessionType.Simulated] = new Dictionary<string, T>(),
            [SessionType.Active] = new Dictionary<string, T>()
        };

        public T this[string source] => this[source, SessionType.Active];

        public T this[string source, SessionType sessionType] =>
            GetDictionaryForSessionType(sessionType).TryGetValue(source, out var session) ? session : null;

        public void AddSession(string source, SessionType sessionType, T session)
        {
            _sessions[sessionType][source] = session;
            _sessions[SessionType.Active][source] = session;
        }

        public void RemoveSession(string source, SessionType sessionType)
        {
            if (!_sessions[sessionType].TryGetValue(source, out var session))
            {
                return;
            }
            _sessions[sessionType].Remove(source);
            if (this[source] == session)
            {
                _sessions[SessionType.Active].Remove(source);
                var remaining = this[source, SessionType.Hardware | SessionType.Simulated];
                if (remaining != null)
                {
                    _sessions[SessionType.Active][source] = remaining;
                }
            }
        }

        /// <summary>
        /// Removes every entry of the source.
        /// </summary>
        public void Clear(string source)
        {
            foreach (var sessions in _sessions.Values)
            {
                sessions.Remove(source);
            }
        }

        public bool ContainsSession(string source, SessionType sessionType) => GetDictionaryForSessionType(sessionType).ContainsKey(source);

        public bool Any(SessionType sessionType) => GetDictionaryForSessionType(sessionType).Count > 0;

        public IReadOnlyDictionary<string, T> GetDictionaryForSessionType(SessionType sessionType)
        {
            if (_sessions.TryGetValue(sessionType, out var sessions))
            {
                return sessions;
            }
            var merged = new Dictionary<string, T>();
            foreach (var pair in _sessions.Where(pair => sessionType.HasFlag(pair.Key)).SelectMany(pair => pair.Value))
            {
                merged[pair.Key] = pair.Value;
            }
            return merged;
        }
    }

    public abstract class BaseDriverFactory
    {
        private const string DemoModeProductIdPreferenceName = "DemoModeProductId";

        public abstract IDriverUtility DriverUtility { get; }

        public abstract IDriverOperations CreateDriverOperations(IDeviceManager deviceManager,
            IInstrumentNotificationCollection notificationCollection, bool shouldCreateHigherPrioritySessions);

        public abstract bool TryGetDemoModeDeviceInformation(out string deviceName, out ulong productId);

        public IDeviceCapabilities CreateCapabilities(IDeviceManager deviceManager, IDeviceCreationInformation deviceCreationInformation)
        {
            return CreateDeviceCapabilities(deviceManager, deviceCreationInformation);
        }

        public static void SetProductIdentifierPreferenceForDemoMode(Type factoryType, ulong productId)
        {
            PreferencesHelper.SetPreference(factoryType, DemoModeProductIdPreferenceName, productId);
        }

        protected abstract IDeviceCapabilities CreateDeviceCapabilities(IDeviceManager deviceManager, IDeviceCreationInformation deviceCreationInformation);

        protected ulong GetProductIdentifierPreferenceForDemoMode(Type factoryType, ulong defaultProductId)
        {
            return PreferencesHelper.GetPreference(factoryType, DemoModeProductIdPreferenceName, defaultProductId);
        }
    }

    /// <summary>
    /// Keeps the device name and product id it was created with; the product name is set by the
    /// derived class, from its static capabilities.
    /// </summary>
    public abstract class BaseDeviceCapabilities : IDeviceCapabilities
    {
        protected BaseDeviceCapabilities(IDeviceManager deviceManager, IDeviceCreationInformation deviceCreationInformation)
        {
            DeviceName = deviceCreationInformation.DeviceName;
            ProductIdentifier = deviceCreationInformation.ProductIdentifier;
        }

        public string DeviceName { get; }

        public ulong ProductIdentifier { get; }

        public string ProductName { get; protected set; }

        public abstract IEnumerable<string> Sources { get; }

        public abstract bool IsDeviceSupported { get; }

        public abstract bool IsExperimentalDevice { get; }

        public abstract string ExpertName { get; }

        public abstract string RuntimeRegistryKeyLocation { get; }

        public abstract ISourceCapabilities CapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation);

        public abstract bool SupportsMultipleChannels(SourceIdentificationInformation sourceIdInfo);

        protected abstract void UpdateDeviceCapabilities();

        protected abstract string GetProductNameFromStaticCapabilities();

        protected string GetProductName(IDeviceCreationInformation deviceCreationInformation)
        {
            return GetProductNameFromStaticCapabilities();
        }
    }

    public interface ISessionParameters
    {
        int UniqueSessionIdentifier { get; }
    }

    public sealed class SessionParameters : ISessionParameters
    {
        public SessionParameters(int uniqueSessionIdentifier)
        {
            UniqueSessionIdentifier = uniqueSessionIdentifier;
        }

        public int UniqueSessionIdentifier { get; }
    }

    public interface IChannelParameters
    {
        string Source { get; }
    }

    public class BaseChannelParameters : IChannelParameters
    {
        public BaseChannelParameters(string source)
        {
            Source = source;
        }

        public string Source { get; }
    }

    public abstract class BaseDriverOperations
    {
        public abstract IDeviceManager DeviceManager { get; }

        public abstract ISessionParameters SessionParameters { get; }

        public abstract void ClearConfiguration(string taskName);

        public abstract void ExportConfiguration(string taskName, out string configuration, out string configurationFormat);

        public abstract void ExportConfigurationFile(string path, string filePrefix);

        public abstract void ImportConfiguration(string configuration);

        public abstract void ValidateConfiguration();

        public abstract void Initialize(string taskName, bool reset);

        public abstract void Start();

        public abstract void Abort();

        public abstract void Stop();

        public abstract void Close();

        protected string GetExportConfigurationFilePath(string path, string fileName, string extension)
        {
            return Path.Combine(path, fileName + extension);
        }
    }

    public interface IErrorInformation
    {
        string Title { get; }

        string LearnMoreText { get; }

        string ReferenceDescription { get; }

        int ErrorCode { get; }
    }

    public sealed class ErrorInformation : IErrorInformation
    {
        public ErrorInformation(string title, string learnMoreText, string referenceDescription, int errorCode)
        {
            Title = title;
            LearnMoreText = learnMoreText;
            ReferenceDescription = referenceDescription;
            ErrorCode = errorCode;
        }

        public string Title { get; }

        public string LearnMoreText { get; }

        public string ReferenceDescription { get; }

        public int ErrorCode { get; }
    }

    /// <summary>
    /// Asks the driver whether it translates an exception, and only then for the translation.
    /// </summary>
    public abstract class BaseDriverExceptionTranslator
    {
        public bool TryTranslate(Exception e, string title, out IErrorInformation errorInformation)
        {
            errorInformation = null;
            return CanDriverTranslate(e) && TryTranslateDriverException(e, title, out errorInformation);
        }

        protected abstract bool CanDriverTranslate(Exception e);

        protected abstract bool TryTranslateDriverException(Exception e, string title, out IErrorInformation errorInformation);
    }

    public static class ExceptionErrorCodeExtensions
    {
        /// <summary>
        /// Driver exceptions carry their status code as the exception's HResult.
        /// </summary>
        public static int GetErrorCodeFromException(this Exception e) => e.HResult;
    }

    public interface IJsonParser
    {
        T GetValueForKey<T>(string key);
    }

    /// <summary>
    /// Reads values from a JSON object by dotted keys: "Section.Name" is the member "Name" of the
    /// object "Section". A missing key throws KeyNotFoundException.
    /// </summary>
    public sealed class JsonParser : IJsonParser
    {
        private const char KeyDelimiter = '.';
        private readonly JObject _root;

        public JsonParser(string json)
        {
            _root = JObject.Parse(json);
        }

        public static string CreateQualifiedString(string key, string qualifier) => qualifier + key;

        public T GetValueForKey<T>(string key)
        {
            JToken token = _root;
            foreach (var part in key.Split(KeyDelimiter))
            {
                token = (token as JObject)?[part] ?? throw new KeyNotFoundException(key);
            }
            return token.ToObject<T>();
        }

        public T TryGetValueForKeyOrDefault<T>(string key, T defaultValue)
        {
            try
            {
                return GetValueForKey<T>(key);
            }
            catch (KeyNotFoundException)
            {
                return defaultValue;
            }
        }
    }

    /// <summary>
    /// Reads the system API properties of the item whose user alias is the device name and whose
    /// driver is the expert.
    /// </summary>
    public sealed class PropertyBagManager
    {
        private readonly HardwareItem _item;

        public PropertyBagManager(string deviceName, string expertName)
        {
            _item = HardwareManager.LocalInstance.GetAllItems(item =>
                Equals(item.GetProperty(AttributeTag.DriverUserAlias0), deviceName)
                && Equals(item.GetProperty(AttributeTag.DriverProgName0), expertName)).FirstOrDefault();
        }

        public T GetPropertyOrDefault<T>(AttributeTag tag, T defaultValue)
        {
            return _item != null && _item.ContainsProperty(tag) ? (T)_item.GetProperty(tag) : defaultValue;
        }
    }
}
