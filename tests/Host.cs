// The host's part as the tests play it: the plug-in is loaded by its export, devices are
// registered with the host's device manager, and sessions run through the driver operations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.NIRfsg;
using NationalInstruments.InstrumentFramework.NIRfsg.Internal;
using NationalInstruments.InstrumentFramework.RFSigGen;
using NationalInstruments.SystemApi.Hardware;
using Xunit;
using IDeviceCapabilities = NationalInstruments.InstrumentFramework.RFSigGen.IDeviceCapabilities;
using RfsgSession = NationalInstruments.ModularInstruments.NIRfsg.NIRfsg;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Plays the host for one test: it loads the driver factory, owns a device manager and
    /// notification collection, and tracks what it adds so Dispose can undo it. Test
    /// parallelization is disabled for the assembly because all hosts share
    /// HardwareManager.LocalInstance, as well as the feature toggles and preferences the tests
    /// change.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        /// <summary>
        /// Items this host published to HardwareManager.LocalInstance; kept so that Dispose removes
        /// exactly these.
        /// </summary>
        private readonly List<HardwareItem> _hardwareItems = new List<HardwareItem>();
        private readonly List<string> _files = new List<string>();

        public Host()
        {
            // The export metadata is discarded; only the factory is kept.
            Factory = DriverPluginLoader.LoadDriverFactory(PluginAssembly, out _);
        }

        public static Assembly PluginAssembly => typeof(DriverFactory).Assembly;

        public BaseDriverFactory Factory { get; }

        public DeviceManager DeviceManager { get; } = new DeviceManager();

        public InstrumentNotificationCollection Notifications { get; } = new InstrumentNotificationCollection();

        /// <summary>
        /// Registers the device and casts its capabilities to the RF signal-generator interface;
        /// the cast throws InvalidCastException if the factory returns another capabilities type.
        /// </summary>
        public IDeviceCapabilities AddDevice(string deviceName, ulong productId = 31121, DevicePresence presence = DevicePresence.Present)
        {
            return (IDeviceCapabilities)DeviceManager.AddDevice(Factory, deviceName, productId, presence).DeviceCapabilities;
        }

        public void AddHardwareItem(HardwareItem item)
        {
            _hardwareItems.Add(item);
            // Recorded before it is published, so Dispose removes it even if the test fails
            // afterwards.
            HardwareManager.LocalInstance.AddItem(item);
        }

        /// <summary>
        /// Driver operations with one session open for the device's source.
        /// </summary>
        public IDriverOperations OpenSession(string deviceName, SessionType sessionType = SessionType.Simulated, ulong productId = 31121)
        {
            // The device must be known to the device manager before a session is created for its
            // source.
            AddDevice(deviceName, productId);
            var operations = Factory.CreateDriverOperations(DeviceManager, Notifications, false);
            operations.CreateSessionForSource(Source(deviceName, productId), sessionType);
            return operations;
        }

        public void AddSession(IDriverOperations operations, string deviceName, SessionType sessionType)
        {
            // Always registers and opens with the default product id 31121.
            AddDevice(deviceName);
            operations.CreateSessionForSource(Source(deviceName), sessionType);
        }

        public static SourceIdentificationInformation Source(string deviceName, ulong productId = 31121) => new SourceIdentificationInformation(deviceName, productId);

        /// <summary>
        /// The driver session the operations use for the source.
        /// </summary>
        public static RfsgSession SessionOf(IDriverOperations operations, string source) => ManagerOf(operations).GetSessionForSource(source);

        /// <summary>
        /// Reads the private field of DriverOperations by reflection. The operations must be a
        /// DriverOperations instance, and if the field is renamed, GetField returns null and this
        /// call throws.
        /// </summary>
        public static ActiveSessionManager ManagerOf(IDriverOperations operations) =>
            (ActiveSessionManager)typeof(DriverOperations).GetField("_activeSessionManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(operations);

        public string CreateFile(string extension)
        {
            // A GUID file name keeps each created file distinct. The content is fixed text.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            File.WriteAllText(path, "data");
            _files.Add(path);
            return path;
        }

        public void Dispose()
        {
            // Removes the shared-manager items first, so no later test sees them. The files are
            // then deleted from the temp folder.
            _hardwareItems.ForEach(HardwareManager.LocalInstance.RemoveItem);
            _files.ForEach(File.Delete);
        }
    }
}
