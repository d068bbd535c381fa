/*
 * Builds the capability description for an RF signal generator device, rejecting a zero product
 * identifier and up/down-converter or baseband devices whose pairing is in an unusable state. The
 * constructor first loads static capabilities by product identifier, then reloads them with any
 * linked model names found in the hardware database. It then sets the product name and checks
 * composite-device associations. Most public members forward to the loaded static capabilities,
 * and the single source is built from the device name.
 */
namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
    using NationalInstruments.InstrumentFramework.RF;
    using NationalInstruments.InstrumentFramework.RF.Calibration;
    using NationalInstruments.InstrumentFramework.RF.Deembedding;
    using NationalInstruments.InstrumentFramework.RFSigGen;
    using NationalInstruments.SystemApi;
    using NationalInstruments.SystemApi.Hardware;

#pragma warning disable CA1001
    /// <summary>
    /// Reports a single source and no multiple channels; the argument to CapabilitiesForSource is
    /// ignored and the same source object is returned for every call.
    /// </summary>
    internal sealed class DeviceCapabilities : BaseDeviceCapabilities, NationalInstruments.InstrumentFramework.RFSigGen.IDeviceCapabilities
#pragma warning restore CA1001
    {
        // The expert names associated with the NI-RFmx API.
        private const string MMWaveExpert = "ni-mmwave";
        private const string VSTExpert = "ni-vst";

        // The List includes models not supported by the driver.
        private static readonly IEnumerable<string> _unsupportedCompositeDeviceConfigurations = new List<string>
        {
            "[Incorrect]",
            "Not Configured",
            "Ext. Digitizer",
            "Ext. LO",
            "Not Specified",
            "Not Present",
            "Unsupported Model",
        };

        private const uint NoProductNumber = 0;
        private IRfsgStaticCapabilities _staticCapabilities;
        private ISourceCapabilities _capabilitiesForSource;

        public DeviceCapabilities(IDeviceManager deviceManager, IDeviceCreationInformation deviceCreationInformation)
           : base(deviceManager, deviceCreationInformation)
        {
            if (this.ProductIdentifier == NoProductNumber)
            {
                throw new ArgumentException("Product Number not valid");
            }

            // Runs before anything else reads ExpertName, Sources or the other forwarding members,
            // because they read the fields this call sets.
            this.UpdateDeviceCapabilities();
            this.ProductName = this.GetProductName(deviceCreationInformation);
            // Runs on every product name, so any of the replaced digit groups is rewritten
            // whatever the product.
            this.OverrideUpDownConverterProductName();

            // Short-circuit order keeps IsCompositeDeviceUsable to identifiers in the baseband or
            // up/down-converter lists, since it returns false for all others; absent devices pass
            // even when unusable.
            if (this.ShouldCheckForDeviceAssociations(this.ProductIdentifier)
                && !this.IsCompositeDeviceUsable()
                && deviceCreationInformation.DevicePresence == DevicePresence.Present)
            {
                // Only throw an exception when the device is present, but in a bad state.
                throw new ArgumentException("Device not configured correctly.");
            }
        }

        public IAllAttributesInfo AllAttributesInfo { get; } = new AllAttributesInfo();

        public override IEnumerable<string> Sources => new List<string>() { this._capabilitiesForSource.Source };

        public IEnumerable<string> Channels { get; private set; }

        public override bool IsDeviceSupported => true;

        public override bool IsExperimentalDevice => this._staticCapabilities.IsExperimentalDevice;

        public override string ExpertName => this._staticCapabilities.ExpertName;

        public bool DebugControlSupported { get; }

        public bool MonitorModeSupported { get; }

        public bool DeembeddingSupported { get; }

        public string ModelName
        {
            get
            {
                // Takes the alphanumeric run after the first hyphen, e.g. "ABC-123X (2)" gives
                // "123X"; with no hyphen the match fails and an empty string is returned.
                Regex expression = new Regex("-([A-Za-z0-9]*)", RegexOptions.None);

                return expression.Match(this.ProductName).Groups[1].Value;
            }
        }

        public string CustomBitfilesFolderName
        {
            get
            {
                // Falls back to ProductName when the static capabilities give a null or empty
                // folder name.
                if (!string.IsNullOrEmpty(this._staticCapabilities.CustomBitfilesFolderName))
                {
                    return this._staticCapabilities.CustomBitfilesFolderName;
                }

                return this.ProductName;
            }
        }

        public IRFCapabilities RFCapabilities => this._staticCapabilities.RFCapabilities;

        public IDeembeddingCapabilities DeembeddingCapabilities => this._staticCapabilities.DeembeddingCapabilities;

        public ITriggerCapabilities TriggerCapabilities => this._staticCapabilities.TriggerCapabilities;

        public ILOCapabilities LOCapabilities => this._staticCapabilities.LOCapabilities;

        public IArbCapabilities ArbCapabilities => this._staticCapabilities.ArbCapabilities;

        public ISelfCalCapabilities SelfCalCapabilities => this._staticCapabilities.SelfCalCapabilities;

        public IEnumerable<GenerationMode> GenerationModesSupported => this._staticCapabilities.GenerationModesSupported;

        public string SimulationSetup => this._staticCapabilities.SimulationSetup;

        public string UniqueIdentifier => this._staticCapabilities.ProductID;

        public override string RuntimeRegistryKeyLocation => this._staticCapabilities.RuntimeRegistryKeyLocation;

        public override ISourceCapabilities CapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return this._capabilitiesForSource;
        }

        public override bool SupportsMultipleChannels(SourceIdentificationInformation sourceIdInfo)
        {
            return false;
        }

        protected override void UpdateDeviceCapabilities()
        {
            // The first lookup without linked names is needed because ExpertName, used to open the
            // property bag below, reads _staticCapabilities.
            this._staticCapabilities = StaticCapabilitiesFactory.GetCapabilities(this.ProductIdentifier, associatedModelNames: null);
            PropertyBagManager bag = new PropertyBagManager(this.DeviceName, this.ExpertName);

            List<string> linkedModelNames = this.GetLinkedModelNames(bag);
            if (this.TryGetAssociatedSwitch(bag, out string associatedSwitch))
            {
                linkedModelNames.Add(associatedSwitch);
            }

            // Capabilities are reloaded only when the device has linked models or an associated
            // switch; otherwise the plain lookup stands.
            if (linkedModelNames != null && linkedModelNames.Any())
            {
                this._staticCapabilities = StaticCapabilitiesFactory.GetCapabilities(this.ProductIdentifier, linkedModelNames);
            }

            this._capabilitiesForSource = new SourceCapabilities(this.DeviceName);
        }

        protected override string GetProductNameFromStaticCapabilities()
        {
            return this._staticCapabilities.ProductName;
        }

        private List<string> GetLinkedModelNames(PropertyBagManager bag)
        {
            // The device's linkage value from its own property bag picks one group from the map
            // built across all hardware items; with no entry, an empty list is returned.
            Dictionary<string, List<string>> linkedModelNamesByDeviceLinkageGuid = DeviceCapabilities.CollectLinkedModelNamesByDeviceLinkageGuid(HardwareManager.LocalInstance);

            List<string> linkedModelNames = new List<string>();
            string deviceLinkage = bag.GetPropertyOrDefault(AttributeTag.DriverItemName0, string.Empty).ToString();

            if (linkedModelNamesByDeviceLinkageGuid.ContainsKey(deviceLinkage))
            {
                linkedModelNamesByDeviceLinkageGuid.TryGetValue(deviceLinkage, out linkedModelNames);
            }

            return linkedModelNames;
        }

        private bool TryGetAssociatedSwitch(PropertyBagManager bag, out string associatedSwitch)
        {
            // A missing property yields the empty default, which counts as no associated switch.
            associatedSwitch = bag.GetPropertyOrDefault((AttributeTag)302157824, string.Empty);

            return !string.IsNullOrEmpty(associatedSwitch);
        }

        /// <summary>
        /// Scans every hardware item whose driver program name is one of the two expert names,
        /// skips items without a link name, and groups their model names by link name, keeping
        /// duplicates in discovery order.
        /// </summary>
        private static Dictionary<string, List<string>> CollectLinkedModelNamesByDeviceLinkageGuid(HardwareManager manager)
        {
            var result = new Dictionary<string, List<string>>();
            foreach (var item in manager.GetAllItems(
                static bag => (string)bag.GetProperty(AttributeTag.DriverProgName0) == MMWaveExpert
                || (string)bag.GetProperty(AttributeTag.DriverProgName0) == VSTExpert))
            {
                if (item.ContainsProperty(AttributeTag.ConnectsToLinkName))
                {
                    string link = (string)item.GetProperty(AttributeTag.ConnectsToLinkName);

                    if (!result.ContainsKey(link))
                    {
                        result.Add(link, new List<string>());
                    }

                    result[link].Add((string)item.GetProperty(AttributeTag.ModelName));
                }
            }

            return result;
        }

        // This function is used for the composite device and the actual device expert share the same AssocSelectedBaseband format.
        // Expected input:
        // "5654,,6653:"MDB_1"".
        // Expected output is:
        // MDB_1.
        private static string GetDeviceAliasOfAssociatedModelAndAlias(string associatedModelAndAlias)
        {
            // Whitespace is removed before the colon search; if there is no colon, IndexOf gives
            // -1, so the whole string is kept and only the quotes are stripped.
            string withoutWhiteSpace = associatedModelAndAlias.RemoveAllWhiteSpace();
            return withoutWhiteSpace.Substring(withoutWhiteSpace.IndexOf(':') + 1).Replace("\"", string.Empty);
        }

        private static bool TryGetAssociatedBaseband(string deviceName, string expertName, out string associatedBaseband)
        {
            SystemApiAssociationAttributeAccessor systemApiAssociationAttributeAccessor = new SystemApiAssociationAttributeAccessor(deviceName, expertName);
            return systemApiAssociationAttributeAccessor.TryGetAssocSelectedBaseBand(out associatedBaseband);
        }

        private bool IsCompositeDeviceUsable()
        {
            // An up/down converter is usable when its baseband association is valid; a baseband is
            // usable only when no other device claims it.
            if (Constants.UpDownConverterProductIdentifiers.Contains(this.ProductIdentifier))
            {
                return this.IsUpDownConverterConfigurationSupported();
            }
            else if (Constants.BasebandProductIdentifiers.Contains(this.ProductIdentifier))
            {
                return !this.IsBasebandAssociated();
            }

            return false;
        }

        /// <summary>
        /// Returns false when the device has no associated baseband, or when that association
        /// contains any unsupported text such as "Not Configured".
        /// </summary>
        private bool IsUpDownConverterConfigurationSupported()
        {
            // Verification of an associated baseband.
            if (TryGetAssociatedBaseband(this.DeviceName, this.ExpertName, out string associatedBaseband))
            {
                // Verify if the associated baseband is in the list of unsupported configurations.
                if (!_unsupportedCompositeDeviceConfigurations.Any(associatedBaseband.Contains))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsBasebandAssociated()
        {
            // Enumerate the drivers to verify if any driver is associated with this baseband.
            foreach (var item in HardwareManager.LocalInstance.GetAllItems(
                bag => bag.ContainsProperty(SystemApiAssociationAttributeAccessor.AssocSelectedBaseband)))
            {
                // Gather driver details to verify if the driver is linked to this baseband.
                string name = (string)item.GetProperty(AttributeTag.DriverUserAlias0);
                string driverName = (string)item.GetProperty(AttributeTag.DriverProgName0);

                if (TryGetAssociatedBaseband(name, driverName, out string associatedBaseband))
                {
                    // Verify if the associated baseband is in the list of unsupported configurations.
                    if (!_unsupportedCompositeDeviceConfigurations.Any(associatedBaseband.Contains)
                        && string.Equals(GetDeviceAliasOfAssociatedModelAndAlias(associatedBaseband), this.DeviceName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void OverrideUpDownConverterProductName()
        {
            // Each Replace swaps every occurrence of a digit group, e.g. "X-3621" becomes
            // "X-5830"; names without these groups are unchanged.
            this.ProductName = this.ProductName.Replace("3623", "5832");
            this.ProductName = this.ProductName.Replace("3622", "5831");
            this.ProductName = this.ProductName.Replace("3621", "5830");
        }

        private bool ShouldCheckForDeviceAssociations(ulong productIdentifier)
        {
            return Constants.BasebandProductIdentifiers.Contains(productIdentifier)
                || Constants.UpDownConverterProductIdentifiers.Contains(productIdentifier);
        }
    }
}
