// The host's part, and no more: it loads the driver plug-in, finds its factory by the export,
// registers the demo device, prints its capabilities and runs one simulated generator session.
// Usage: Example.exe [frequency in Hz] [power level in dBm]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using RFSigGenCapabilities = NationalInstruments.InstrumentFramework.RFSigGen.IDeviceCapabilities;

internal static class Program
{
    /// <summary>
    /// Each step feeds the next: the factory yields the device, the device's capabilities yield the
    /// source and the attribute ids, and the operations act on the session opened for that source,
    /// so the steps cannot be freely reordered.
    /// </summary>
    private static void Main(string[] args)
    {
        // Both arguments are optional and are parsed with the invariant culture, so "2.4e9" or
        // "-5.5" read the same under any locale. Without them the session runs at 1e9 Hz (1 GHz)
        // and -10 dBm, and a malformed argument throws a FormatException that nothing here
        // catches.
        var frequency = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 1e9;
        var powerLevel = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : -10;

        // The plug-in is looked for in the application's base directory, not the working
        // directory, so the example can be started from any folder.
        var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RfsgDriverPlugin.dll"));
        // Along with the factory, the loader returns the export record whose driver name, group id
        // and runtime provider are printed on the next line.
        var factory = DriverPluginLoader.LoadDriverFactory(plugin, out var export);
        Console.WriteLine($"Driver {export.DriverName} ({export.DriverGroupId}), runtime {export.RuntimeProvider}, minimum version {DriverPluginLoader.GetMinimumVersion(factory.GetType())}");

        var deviceManager = new DeviceManager();
        factory.TryGetDemoModeDeviceInformation(out var deviceName, out var productId);
        var device = deviceManager.AddDevice(factory, deviceName, productId);
        // The cast ties the example to an RF signal generator driver, and capabilities of any
        // other type throw an InvalidCastException here.
        var capabilities = (RFSigGenCapabilities)device.DeviceCapabilities;
        Console.WriteLine($"Device {device.DeviceName}: product {capabilities.ProductName} ({productId}), model {capabilities.ModelName}");
        Console.WriteLine($"Generation modes: {string.Join(", ", capabilities.GenerationModesSupported)}");
        Console.WriteLine($"Power level types: {string.Join(", ", capabilities.RFCapabilities.SupportedPowerLevelTypes)}; " +
            $"de-embedding supported: {capabilities.DeembeddingCapabilities.DeembeddingSupported}; " +
            $"start trigger supported: {capabilities.TriggerCapabilities.StartTriggerSupported}; " +
            $"LO configuration supported: {capabilities.LOCapabilities.LOConfigurationSupported}");

        var notifications = new InstrumentNotificationCollection();
        var operations = factory.CreateDriverOperations(deviceManager, notifications, false);
        // Only the device's first source is driven, and First throws an InvalidOperationException
        // when the device lists no sources.
        var source = new SourceIdentificationInformation(capabilities.Sources.First(), productId);
        operations.CreateSessionForSource(source, SessionType.Simulated);

        var channel = new BaseChannelParameters(source.Source);
        // The attribute ids are taken from the driver's capabilities rather than written as
        // constants.
        var rfAttributes = capabilities.AllAttributesInfo.RFAttributesInfo;
        operations.SetDoubleAttribute(channel, rfAttributes.FrequencyAttributeInfo.AttributeId, string.Empty, frequency);
        operations.SetDoubleAttribute(channel, rfAttributes.PowerLevelAttributeInfo.AttributeId, string.Empty, powerLevel);
        operations.Start();
        // Frequency and power are read back after Start, so the printout shows the values the
        // driver holds rather than the arguments.
        operations.GetDoubleAttribute(channel, rfAttributes.FrequencyAttributeInfo.AttributeId, string.Empty, out var generatedFrequency);
        operations.GetDoubleAttribute(channel, rfAttributes.PowerLevelAttributeInfo.AttributeId, string.Empty, out var generatedPowerLevel);
        Console.WriteLine($"Started: {operations.QueryGenerationStatus(source)} at {generatedFrequency.ToString(CultureInfo.InvariantCulture)} Hz, {generatedPowerLevel.ToString(CultureInfo.InvariantCulture)} dBm");
        operations.Stop();
        Console.WriteLine($"Stopped: {operations.QueryGenerationStatus(source)}");

        operations.ExportConfiguration(string.Empty, out var configuration, out var driverVersion);
        Console.WriteLine($"Configuration (driver {driverVersion}): {configuration}");
        // The notifications are printed only after Close, so any raised while closing are listed
        // too.
        operations.Close();
        foreach (var notification in notifications)
        {
            Console.WriteLine($"{notification.Kind}: {notification.Title} {notification.Message}");
        }
    }
}
