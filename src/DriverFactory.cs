/*
 * Registers the RFSG driver with the instrument framework through export attributes, and builds
 * the objects the framework asks the driver for. The framework gets the driver group, name,
 * minimum version, runtime provider, offline support and four registry locations from the export
 * attribute. The feature toggle attribute replaces the minimum version when pulse modulation is
 * enabled. One MIDriverUtility is created per factory and handed to every DriverOperations it
 * builds, together with a session creation strategy chosen on each call.
 */
using System;
using System.CodeDom.Compiler;
using NationalInstruments;
using NationalInstruments.Core;
using NationalInstruments.FeatureToggles;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.JallaTra;
using NationalInstruments.InstrumentFramework.JallaTra.Internal;
using NationalInstruments.InstrumentFramework.NIRfsg.Internal;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg
{
    /// <summary>
    /// Attribute arguments must be compile-time constants, which is why the name, versions and
    /// registry paths are declared as const fields below.
    /// </summary>
    [ExportDriverFactory(
        driverGroupId: ProductDetails.DriverGroupId,
        driverName: UnlocalizedDriverName,
        minimumVersion: MinimumDriverVersionForReleasedFeatures,
        runtimeProvider: RfsgNativeMethods.DriverRuntimeName,
        supportsOfflineDevices: SupportsOfflineDevices,
        registryLocations: new[]
        {
            RegistryLocationFor5820RunTime,
            RegistryLocationFor583xRunTime,
            RegistryLocationFor5840RunTime,
            RegistryLocationFor5860RunTime
        })]
    [FeatureToggleReplacesExportValue(IFRFSigGenFeatureToggles.PulseModulationFeatureToggle,
        ExportAttributeMember.MinimumVersion, MinimumDriverVersionToSupportPulseModulation)]
    public sealed class DriverFactory : BaseDriverFactory
    {
        private const bool SupportsOfflineDevices = true;
        private const string RegistryLocationFor5820RunTime = @"NI 5820\Device Driver\Current Version";
        private const string RegistryLocationFor583xRunTime = @"NI 583x\Device Driver\Current Version";
        private const string RegistryLocationFor5840RunTime = @"NI 5840\Device Driver\Current Version";
        private const string RegistryLocationFor5860RunTime = @"NI 5860\Device Driver\Current Version";
        public const string UnlocalizedDriverName = "NI-RFSG";
        // This is the version floor while the pulse modulation toggle is off; with the toggle on,
        // both the attribute replacement above and MinimumDriverVersion use 23.5 instead.
        private const string MinimumDriverVersionForReleasedFeatures = "21.5";
        private const string MinimumDriverVersionToSupportPulseModulation = "23.5";

        // Mirrors at runtime the value the toggle attribute swaps into the export: toggle on gives
        // "23.5", toggle off gives "21.5".
        public static string MinimumDriverVersion =>
            IFRFSigGenFeatureToggles.IsPulseModulationEnabled ? MinimumDriverVersionToSupportPulseModulation : MinimumDriverVersionForReleasedFeatures;

        // Created once per factory instance and shared. CreateDriverOperations casts this back to
        // MIDriverUtility, so assigning any other IDriverUtility implementation here would make
        // that cast throw.
        public override IDriverUtility DriverUtility { get; } = new MIDriverUtility(
            RfsgNativeMethods.GetOpenSessionsInformation,
            ProductDetails.DriverGroupId
        );

        public override IDriverOperations CreateDriverOperations(
            IDeviceManager deviceManager, IInstrumentNotificationCollection notificationCollection,
            bool shouldCreateHigherPrioritySessions)
        {
            // The strategy depends on whether higher-priority sessions were requested, and it is
            // passed to the new DriverOperations together with the shared utility.
            var sessionCreationStrategy =
                ((MIDriverUtility)DriverUtility).GetSessionCreationStrategy(shouldCreateHigherPrioritySessions);
            return new DriverOperations(deviceManager, (MIDriverUtility)DriverUtility, notificationCollection, sessionCreationStrategy);
        }

        public override bool TryGetDemoModeDeviceInformation(out string deviceName, out ulong productId)
        {
            // The product id is read from a preference lookup keyed by the first item of the
            // constant pair. The device name is always the pair's second item, and the method
            // always reports success.
            productId = GetProductIdentifierPreferenceForDemoMode(typeof(DriverFactory), Constants.DeviceNameForDemoModeProductId.Item1);
            deviceName = Constants.DeviceNameForDemoModeProductId.Item2;
            return true;
        }

        protected override IDeviceCapabilities CreateDeviceCapabilities(IDeviceManager deviceManager, IDeviceCreationInformation deviceCreationInformation)
        {
            // Each call builds a new capabilities object for the given device creation
            // information.
            return new DeviceCapabilities(deviceManager, deviceCreationInformation);
        }
    }
}
