/*
 * Checks what the plug-in's driver factory exports and which device capabilities it builds for a
 * product id, using a Host that loads the factory and registers devices with its own device
 * manager. Several tests first place hardware items in the process-wide hardware manager, and
 * those items decide the product names the tests expect and which devices are refused. Tests that
 * change process-wide state, such as the pulse-modulation toggle or the demo product-id
 * preference, put it back in a finally block so later tests see the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.FeatureToggles;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.NIRfsg;
using NationalInstruments.InstrumentFramework.NIRfsg.Internal;
using NationalInstruments.InstrumentFramework.RFSigGen;
using NationalInstruments.NIRfsgCapabilities.Internal;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.Hardware;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit builds a new instance, and with it a new Host, for each test, and calls Dispose after
    /// that test.
    /// </summary>
    public sealed class CapabilitiesTests : IDisposable
    {
        /// <summary>
        /// Raw tag value, cast to AttributeTag in the association test. An RF item that carries a
        /// model name under this tag is expected to be named as a linked module.
        /// </summary>
        private const int AssociatedSwitchTag = 302157824;
        private readonly Host _host = new Host();

        /// <summary>
        /// Removes the hardware items and temporary files this test's Host added, so the shared
        /// hardware manager is back to its earlier contents for the next test.
        /// </summary>
        public void Dispose() => _host.Dispose();

        [Fact]
        public void HostFindsTheFactoryByItsExportAndTheToggleRaisesTheMinimumVersion()
        {
            // The out parameter returns the export metadata the factory was found by; its fields
            // are checked next.
            Assert.IsType<DriverFactory>(DriverPluginLoader.LoadDriverFactory(Host.PluginAssembly, out var export));
            Assert.Equal(("NI-RFSG", "RFSigGen", "niRFSG_64.dll", true), (export.DriverName, export.DriverGroupId, export.RuntimeProvider, export.SupportsOfflineDevices));
            // Only the final entry of RegistryLocations is checked.
            Assert.Equal(@"NI 5860\Device Driver\Current Version", export.RegistryLocations.Last());
            Assert.Equal("21.5", DriverPluginLoader.GetMinimumVersion(typeof(DriverFactory)));
            // The toggle is process-wide. While it is on, both the loader's reading and the
            // factory's static property must report the raised minimum version.
            FeatureToggleService.SetEnabled("RFSigGen.PulseModulation", true);
            try
            {
                Assert.Equal("23.5", DriverPluginLoader.GetMinimumVersion(typeof(DriverFactory)));
                Assert.Equal("23.5", DriverFactory.MinimumDriverVersion);
            }
            finally
            {
                // Switched off in finally so a failed assertion cannot leave the raised version in
                // place for later tests. The check after the block confirms that the base value
                // returns.
                FeatureToggleService.SetEnabled("RFSigGen.PulseModulation", false);
            }
            Assert.Equal("21.5", DriverFactory.MinimumDriverVersion);
        }

        [Fact]
        public void DemoDeviceTakesItsProductIdFromThePreference()
        {
            // With no preference set, the demo device is expected to report product id 31121.
            Assert.True(_host.Factory.TryGetDemoModeDeviceInformation(out var deviceName, out var productId));
            Assert.Equal(("SimulatedRFSG", 31121UL), (deviceName, productId));
            // Setting the preference for the factory type must change the product id that the next
            // call reports.
            BaseDriverFactory.SetProductIdentifierPreferenceForDemoMode(typeof(DriverFactory), 31413UL);
            try
            {
                _host.Factory.TryGetDemoModeDeviceInformation(out _, out productId);
                Assert.Equal(31413UL, productId);
            }
            finally
            {
                // Resets through the raw key DemoModeProductId rather than through the setter.
                // This key must match the one the setter writes, or the preference would outlive
                // this test.
                PreferencesHelper.SetPreference(typeof(DriverFactory), "DemoModeProductId", null);
            }
        }

        [Fact]
        public void CapabilitiesComeFromTheProductsCapabilityJson()
        {
            // Uses the default product id 31121. AddDevice casts the result to the RF
            // signal-generator capabilities interface.
            var capabilities = _host.AddDevice("Dev1");

            Assert.Equal(("NI PXIe-5841", "5841", "NI PXIe-5841"), (capabilities.ProductName, capabilities.ModelName, capabilities.CustomBitfilesFolderName));
            Assert.Equal(new[] { "Dev1" }, capabilities.Sources);
            // Compared as arrays, so the three modes must come back in exactly this order.
            Assert.Equal(new[] { GenerationMode.CW, GenerationMode.ArbWaveform, GenerationMode.Script }, capabilities.GenerationModesSupported.ToArray());
            Assert.Equal(new[] { PowerLevelType.Average, PowerLevelType.Peak }, capabilities.RFCapabilities.SupportedPowerLevelTypes.ToArray());
            Assert.True(capabilities.DeembeddingCapabilities.DeembeddingSupported);
            Assert.True(capabilities.TriggerCapabilities.StartTriggerSupported);
            Assert.False(capabilities.LOCapabilities.LOConfigurationSupported);
            Assert.Empty(capabilities.LOCapabilities.AvailableLOChannels);
            Assert.True(capabilities.ArbCapabilities.WaveformPaprSupported);
            Assert.Equal("Self-calibration takes several minutes.", capabilities.SelfCalCapabilities.SelfCalDurationMessage);
            Assert.False(capabilities.SelfCalCapabilities.SelfCalStepsToOmitCapabilities.LOSelfCalSupported);
            Assert.Equal("BoardType:PXIe", capabilities.SimulationSetup);
            // Two calls with the same id must return the same instance, so the static capabilities
            // are kept per id rather than rebuilt on each call.
            Assert.Same(StaticCapabilitiesFactory.GetCapabilities(31121, null), StaticCapabilitiesFactory.GetCapabilities(31121, null));
        }

        [Fact]
        public void ProductIdZeroAndUnknownGenerationModesAreRefused()
        {
            // Product id zero is refused at the point the device is added.
            Assert.Throws<ArgumentException>(() => _host.AddDevice("Dev0", 0));
            // Builds capabilities directly from the product's capability JSON, with one
            // generation-mode string replaced by a name the code does not know.
            var capabilities = new StaticCapabilities(CapabilitiesProvider.GetCapabilities(31121).Replace("\"Arb Waveform\"", "\"Pulsed\""));
            // The failure only appears when the mode list is enumerated, so ToList forces it. The
            // unknown name fails its lookup with KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => capabilities.GenerationModesSupported.ToList());
        }

        [Fact]
        public void UpDownConverterProductNameIsShownAsItsBasebandModel()
        {
            // A device added as Absent still gets capabilities. For product id 31287, the expected
            // product name is its baseband model's name rather than its own.
            Assert.Equal("NI PXIe-5831", _host.AddDevice("UDC0", 31287, DevicePresence.Absent).ProductName);
        }

        [Fact]
        public void LinkedModulesPickTheMostSpecificProductId()
        {
            // A fresh GUID as the link name keeps these items from matching any items another test
            // may leave in the shared manager.
            var link = Guid.NewGuid().ToString();
            // The RF item is found by its alias and driver name. Its item name is the link that
            // the two module items below connect to.
            _host.AddHardwareItem(new HardwareItem { [AttributeTag.DriverUserAlias0] = "VST1", [AttributeTag.DriverProgName0] = "ni-rfsg", [AttributeTag.DriverItemName0] = link });
            _host.AddHardwareItem(new HardwareItem { [AttributeTag.DriverProgName0] = string.Concat("ni-", "mmwave"), [AttributeTag.ConnectsToLinkName] = link, [AttributeTag.ModelName] = "NI 5633" });
            _host.AddHardwareItem(new HardwareItem { [AttributeTag.DriverProgName0] = "ni-vst", [AttributeTag.ConnectsToLinkName] = link, [AttributeTag.ModelName] = "NI 5544" });

            // Both modules appear in the name in the order the items were added: the first after
            // "with" and the second after "and".
            Assert.Equal("NI PXIe-5831 with NI 5633 and NI 5544", _host.AddDevice("VST1", 31413).ProductName);
        }

        [Fact]
        public void AnAssociatedSwitchCountsAsALinkedModule()
        {
            // No link is used here. The switch's model name sits on the RF item itself, under the
            // raw tag.
            _host.AddHardwareItem(new HardwareItem { [AttributeTag.DriverUserAlias0] = "VST2", [AttributeTag.DriverProgName0] = "ni-rfsg", [(AttributeTag)AssociatedSwitchTag] = "NI 5585" });

            var capabilities = _host.AddDevice("VST2", 31413);

            // The bitfile folder name keeps only the model numbers, dropping the prefix from both
            // parts of the product name.
            Assert.Equal(("NI PXIe-5831 with NI 5585", "5831 with 5585"), (capabilities.ProductName, capabilities.CustomBitfilesFolderName));
        }

        [Fact]
        public void ABasebandClaimedByAnotherDriverIsRefusedOnlyWhilePresent()
        {
            // While nothing claims BB1, adding it succeeds.
            _host.AddDevice("BB1", 30754);
            // UDC1's selected-baseband value ends with the alias BB1, so from here on BB1 counts
            // as claimed by UDC1.
            _host.AddHardwareItem(new HardwareItem { [AttributeTag.DriverUserAlias0] = "UDC1", [AttributeTag.DriverProgName0] = "ni-rfsg", [SystemApiAssociationAttributeAccessor.AssocSelectedBaseband] = "5820,,6653:\"BB1\"" });

            // A present BB1 is refused while it is claimed; the same device added as Absent is
            // accepted and keeps its own product name.
            Assert.Throws<ArgumentException>(() => _host.AddDevice("BB1", 30754));
            Assert.Equal("NI PXIe-5820", _host.AddDevice("BB1", 30754, DevicePresence.Absent).ProductName);
            // The up/down converter itself is accepted because its selected baseband exists.
            Assert.Equal("NI PXIe-5831", _host.AddDevice("UDC1", 31287).ProductName);
        }

        [Fact]
        public void AnUpDownConverterNeedsASupportedBaseband()
        {
            // UDC2's selected baseband is the "Not Configured" marker, so adding UDC2 fails.
            _host.AddHardwareItem(new HardwareItem { [AttributeTag.DriverUserAlias0] = "UDC2", [AttributeTag.DriverProgName0] = "ni-rfsg", [SystemApiAssociationAttributeAccessor.AssocSelectedBaseband] = "5820:\"Not Configured\"" });
            Assert.Throws<ArgumentException>(() => _host.AddDevice("UDC2", 31287));
            // UDC3 has no hardware item at all and is refused too.
            Assert.Throws<ArgumentException>(() => _host.AddDevice("UDC3", 31287));
        }

        [Fact]
        public void AttributeMapsGiveDriverIdsAndValues()
        {
            // Each attribute-info entry pairs a driver attribute id with a converter between model
            // values and driver values; each check pins down one id or one conversion.
            var attributes = _host.AddDevice("Dev2").AllAttributesInfo;
            var rf = attributes.RFAttributesInfo;

            Assert.Equal((1250001, 1250002, 1250004), (rf.FrequencyAttributeInfo.AttributeId, rf.PowerLevelAttributeInfo.AttributeId, rf.OutputEnabledAttributeInfo.AttributeId));
            // The three modes map, in order, to consecutive driver values: 1000, 1001 and 1002.
            Assert.Equal(new[] { 1000, 1001, 1002 }, new[] { GenerationMode.CW, GenerationMode.ArbWaveform, GenerationMode.Script }.Select(rf.GenerationModeAttributeInfo.ModelToDriverValueConverter.ConvertValueToDriver));
            Assert.Equal(PowerLevelType.Peak, rf.PowerLevelTypeAttributeInfo.ModelToDriverValueConverter.ConvertValueFromDriver(7001));
            // Terminal names convert from the spaced display form, such as "REF IN" or "PFI 2", to
            // the driver form without the space.
            Assert.Equal("RefIn", rf.ReferenceClockSourceAttributeInfo.ModelToDriverValueConverter.ConvertValueToDriver("REF IN"));
            Assert.Equal("PFI2", attributes.TriggerAttributesInfo.StartTriggerDigitalEdgeSourceAttributeInfo.ModelToDriverValueConverter.ConvertValueToDriver("PFI 2"));
            Assert.Equal(11001, attributes.ArbAttributesInfo.OffsetUnitsAttributeInfo.ModelToDriverValueConverter.ConvertValueToDriver(Units.Volts));
            Assert.Equal(1150158, attributes.ArbGenModeAttributesInfo.WaveformRepeatCountAttributeInfo.AttributeId);
            // IQ rate has one id for the global context and another for the per-waveform context.
            Assert.Equal((1250452, 1150263), (attributes.WaveformAttributesInfo.IQRateAttributeInfo.GlobalContextAttributeId, attributes.WaveformAttributesInfo.IQRateAttributeInfo.WaveformContextAttributeId));
            Assert.Equal(1, attributes.WaveformAttributesInfo.BlankingAttributeInfo.ModelToDriverValueConverter.ConvertValueToDriver(WaveformBlanking.Enabled));
            Assert.Equal("PXI_Trig3", attributes.MarkerAttributesInfo.ExportMarkerEventOutputTerminalAttributeInfo.ModelToDriverValueConverter.ConvertValueToDriver("PXI_Trig3"));
            Assert.Equal("LO_In", attributes.LOAttributesInfo.LOSourceAttributeInfo.ModelToDriverValueConverter.ConvertValueToDriver("LO In"));
            Assert.Equal(5001, attributes.LOAttributesInfo.UpconverterFrequencyOffsetModeAttributeInfo.ModelToDriverValueConverter.ConvertValueToDriver(FrequencyOffsetMode.ManualPositive5001Hz));
            // A path name missing from the converter's map throws ArgumentOutOfRangeException
            // instead of passing through unchanged.
            Assert.Throws<ArgumentOutOfRangeException>(() => rf.SelectedPathAttributeInfo.ModelToDriverValueConverter.ConvertValueToDriver("Path 1"));
        }
    }
}
