// Stand-in for the host framework (NationalInstruments.InstrumentFramework): the device, source,
// session, notification and value-conversion types the plug-in is handed or derives from. It is a
// plain stand-in, not the host application.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;

namespace NationalInstruments.InstrumentFramework
{
    public interface IDeviceCapabilities
    {
        string DeviceName { get; }

        ulong ProductIdentifier { get; }

        string ProductName { get; }

        IEnumerable<string> Sources { get; }

        ISourceCapabilities CapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation);
    }

    public interface ISourceCapabilities
    {
        string Source { get; }
    }

    public interface IKeyedEnumValueInformation
    {
    }

    public enum DevicePresence
    {
        Present,
        Absent
    }

    public interface IDeviceCreationInformation
    {
        string DeviceName { get; }

        ulong ProductIdentifier { get; }

        DevicePresence DevicePresence { get; }
    }

    public interface IDeviceInformation : IDeviceCreationInformation
    {
        string ProductName { get; }

        IDeviceCapabilities DeviceCapabilities { get; }
    }

    public sealed class DeviceIdentificationInformation
    {
        public DeviceIdentificationInformation(string deviceName, ulong productIdentifier)
        {
            DeviceName = deviceName;
            ProductIdentifier = productIdentifier;
        }

        public string DeviceName { get; }

        public ulong ProductIdentifier { get; }
    }

    public interface IDeviceManager
    {
        IDeviceInformation GetDeviceInformation(DeviceIdentificationInformation deviceIdentificationInformation);

        IDeviceCapabilities GetDeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation);
    }

    /// <summary>
    /// The devices the host knows: each is registered with the factory of its driver, which
    /// creates its capabilities.
    /// </summary>
    public sealed class DeviceManager : IDeviceManager
    {
        private readonly Dictionary<string, DeviceInformation> _devices = new Dictionary<string, DeviceInformation>();

        public IDeviceInformation AddDevice(BaseDriverFactory factory, string deviceName, ulong productIdentifier, DevicePresence presence = DevicePresence.Present)
        {
            var information = new DeviceInformation(deviceName, productIdentifier, presence);
            information.DeviceCapabilities = factory.CreateCapabilities(this, information);
            _devices[deviceName] = information;
            return information;
        }

        public IDeviceInformation GetDeviceInformation(DeviceIdentificationInformation deviceIdentificationInformation)
        {
            return _devices[deviceIdentificationInformation.DeviceName];
        }

        public IDeviceCapabilities GetDeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return _devices[sourceIdentificationInformation.Source.GetDeviceNameFromChannelSource()].DeviceCapabilities;
        }

        private sealed class DeviceInformation : IDeviceInformation
        {
            public DeviceInformation(string deviceName, ulong productIdentifier, DevicePresence presence)
            {
                DeviceName = deviceName;
                ProductIdentifier = productIdentifier;
                DevicePresence = presence;
            }

            public string DeviceName { get; }

            public ulong ProductIdentifier { get; }

            public DevicePresence DevicePresence { get; }

            public string ProductName => DeviceCapabilities.ProductName;

            public IDeviceCapabilities DeviceCapabilities { get; set; }
        }
    }

    public sealed class ServerInformation
    {
        public static ServerInformation Local { get; } = new ServerInformation(false);

        public ServerInformation(bool isRemote)
        {
            IsRemote = isRemote;
        }

        public bool IsRemote { get; }
    }

    public sealed class SourceIdentificationInformation
    {
        public SourceIdentificationInformation(string source, ulong productIdentifier, ServerInformation server = null)
        {
            Source = source;
            ProductIdentifier = productIdentifier;
            Server = server ?? ServerInformation.Local;
        }

        public string Source { get; }

        public ulong ProductIdentifier { get; }

        public ServerInformation Server { get; }
    }

    [Flags]
    public enum SessionType
    {
        Hardware = 1,
        Simulated = 2,
        Active = 4
    }

    public static class SessionTypeExtensions
    {
        public static bool IsHardwareOnly(this SessionType sessionType) => sessionType == SessionType.Hardware;
    }

    /// <summary>
    /// A source is its device name, followed by "/" and the channel name when there is one.
    /// </summary>
    public static class StringExtensions
    {
        private const char ChannelSeparator = '/';

        public static string GetSourceNameForDeviceNameAndChannelName(string deviceName, string channelName)
        {
            return string.IsNullOrEmpty(channelName) ? deviceName : deviceName + ChannelSeparator + channelName;
        }

        public static string GetDeviceNameFromChannelSource(this string source)
        {
            return source.Split(ChannelSeparator)[0];
        }

        public static string RemoveAllWhiteSpace(this string text)
        {
            return new string(text.Where(character => !char.IsWhiteSpace(character)).ToArray());
        }
    }

    public enum NotificationIdentifier
    {
        None,
        DriverWarning,
        IlwaveWarning,
        SharedResourceInUse
    }

    public enum NotificationKind
    {
        Message,
        Warning
    }

    public sealed class InstrumentNotification
    {
        public InstrumentNotification(NotificationKind kind, string title, string message, NotificationIdentifier identifier, int code)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Identifier = identifier;
            Code = code;
        }

        public NotificationKind Kind { get; }

        public string Title { get; }

        public string Message { get; }

        public NotificationIdentifier Identifier { get; }

        public int Code { get; }
    }

    public interface IInstrumentNotificationCollection : IEnumerable<InstrumentNotification>
    {
        void Add(InstrumentNotification notification);
    }

    public sealed class InstrumentNotificationCollection : List<InstrumentNotification>, IInstrumentNotificationCollection
    {
    }

    public static class NotificationFactory
    {
        public static InstrumentNotification AnnounceMessage(string title, string message, IInstrumentNotificationCollection collection)
        {
            return new InstrumentNotification(NotificationKind.Message, title, message, NotificationIdentifier.None, 0);
        }

        public static InstrumentNotification AnnounceFromWarning(string title, string message, IInstrumentNotificationCollection collection,
            NotificationIdentifier identifier, int code = 0)
        {
            return new InstrumentNotification(NotificationKind.Warning, title, message, identifier, code);
        }
    }

    public interface IDriverValueConverter<TModelType, TDriverType>
    {
        TDriverType ConvertValueToDriver(TModelType value);

        TModelType ConvertValueFromDriver(TDriverType value);
    }

    /// <summary>
    /// Converters backed by one map, read both ways; a value the map does not hold throws.
    /// </summary>
    public static class DriverValueConverterFactory
    {
        public static IDriverValueConverter<TModelType, TDriverType> Create<TModelType, TDriverType>(IDictionary<TModelType, TDriverType> map)
        {
            return new MapConverter<TModelType, TDriverType>(map);
        }

        private sealed class MapConverter<TModelType, TDriverType> : IDriverValueConverter<TModelType, TDriverType>
        {
            private readonly IDictionary<TModelType, TDriverType> _map;

            public MapConverter(IDictionary<TModelType, TDriverType> map)
            {
                _map = map;
            }

            public TDriverType ConvertValueToDriver(TModelType value)
            {
                if (_map.TryGetValue(value, out var driverValue))
                {
                    return driverValue;
                }
                throw new ArgumentOutOfRangeException(nameof(value), value, "The value has no driver value.");
            }

            public TModelType ConvertValueFromDriver(TDriverType value)
            {
                foreach (var pair in _map)
                {
                    if (EqualityComparer<TDriverType>.Default.Equals(pair.Value, value))
                    {
                        return pair.Key;
                    }
                }
                throw new ArgumentOutOfRangeException(nameof(value), value, "The driver value has no model value.");
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExportDriverSpecificErrorInformationProviderAttribute : Attribute
    {
        public ExportDriverSpecificErrorInformationProviderAttribute(string driverName)
        {
            DriverName = driverName;
        }

        public string DriverName { get; }
    }
}
