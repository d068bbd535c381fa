/*
 * Supplies the descriptors for the marker-event attributes: one plain descriptor for the pulse
 * width and four that pair an ID with a converter table. The ID constants and converter tables are
 * static. Each instance's read-only properties are built from them by initializers, which run
 * after the static tables are set.
 */
using NationalInstruments.InstrumentFramework.RFSigGen;
using NationalInstruments.ModularInstruments.NIRfsg;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class MarkerAttributesInfo : IMarkerAttributesInfo
    {
        public MarkerAttributesInfo()
        {
        }

        // Attribute RFSMX_MarkerEventPulseWidth (1150207)
        private const int MarkerEventPulseWidthID = 1150207;

        // Attribute RFSMX_MarkerEventPulseWidthUnits (1150208)
        private const int MarkerEventPulseWidthUnitsID = 1150208;

        // Attribute RFSMX_MarkerEventToggleInitialState (1150209)
        private const int MarkerEventToggleInitialStateID = 1150209;

        // Attribute RFSMX_MarkerEventOutputBehavior (1150206)
        private const int MarkerEventOutputBehaviorID = 1150206;

        // Attribute RFSMX_ExportMarkerEventOnOutputTerminal (1150064)
        private const int ExportMarkerEventOutputTerminalID = 1150064;

        // RFSMX_MarkerEventPulseWidth
        public IAttributeInfo MarkerEventPulseWidthAttributeInfo { get; }
            = new AttributeInfo(MarkerEventPulseWidthID);

        /// <summary>
        /// The units table decides how the pulse width value is read: Seconds pairs with 22000 and
        /// Samples with 22001.
        /// </summary>
        public IEnumAttributeInfo<Units, int> MarkerEventPulseWidthUnitsAttributeInfo { get; }
            = new EnumAttributeInfo<Units, int>(MarkerEventPulseWidthUnitsID,
                                                _markerEventPulseWidthUnitsToIntConverter);

        /// <summary>
        /// The initial-state table pairs Low and High with 21000 and 21001.
        /// </summary>
        public IEnumAttributeInfo<MarkerEventToggleInitialState, int> MarkerEventToggleInitialStateAttributeInfo { get; }
            = new EnumAttributeInfo<MarkerEventToggleInitialState, int>(MarkerEventToggleInitialStateID,
                                                                        _markerEventToggleInitialStateToIntConverter);

        /// <summary>
        /// The behavior table pairs Pulse and Toggle with 23000 and 23001.
        /// </summary>
        public IEnumAttributeInfo<MarkerEventOutputBehavior, int> MarkerEventOutputBehaviorAttributeInfo { get; }
            = new EnumAttributeInfo<MarkerEventOutputBehavior, int>(MarkerEventOutputBehaviorID,
                                                                     _markerEventOutputBehaviorToIntConverter);

        // RFSMX_ExportMarkerEventOutputTerminal
        public IEnumAttributeInfo<string, string> ExportMarkerEventOutputTerminalAttributeInfo { get; } = new EnumAttributeInfo<string, string>(ExportMarkerEventOutputTerminalID, _outputTerminalSourceConverter);

        /// <summary>
        /// Only two units are listed, so any other Units member has no entry. A duplicate key here
        /// would make Add throw during type initialization.
        /// </summary>
        private static readonly IDriverValueConverter<Units, int> _markerEventPulseWidthUnitsToIntConverter =
            DriverValueConverterFactory.Create(new Dictionary<Units, int>
            {
                { Units.Seconds, 22000 },
                { Units.Samples, 22001 },
            });

        /// <summary>
        /// These values sit in a different numeric block from the units and behavior tables, so no
        /// driver value is shared across the three tables.
        /// </summary>
        private static readonly IDriverValueConverter<MarkerEventToggleInitialState, int> _markerEventToggleInitialStateToIntConverter =
            DriverValueConverterFactory.Create(new Dictionary<MarkerEventToggleInitialState, int>
            {
                { MarkerEventToggleInitialState.Low, 21000 },
                { MarkerEventToggleInitialState.High , 21001 },
            });

        /// <summary>
        /// The order of entries does not affect lookup. Each key maps to one driver value, and keys
        /// must be unique or Add throws.
        /// </summary>
        private static readonly IDriverValueConverter<MarkerEventOutputBehavior, int> _markerEventOutputBehaviorToIntConverter =
            DriverValueConverterFactory.Create(new Dictionary<MarkerEventOutputBehavior, int>
            {
                { MarkerEventOutputBehavior.Pulse, 23000 },
                { MarkerEventOutputBehavior.Toggle, 23001 },
            });

        /// <summary>
        /// Holds thirteen entries that pair readable terminal names with the driver's terminal
        /// constants. "Do not export" is the entry for no export. The string keys are matched
        /// case-sensitively and must keep their exact spacing, for example "PXI_Trig3" and "PXIe
        /// DStar C".
        /// </summary>
        private static readonly IDriverValueConverter<string, string> _outputTerminalSourceConverter =
        DriverValueConverterFactory.Create(new Dictionary<string, string>
        {
            { "Do not export", RfsgStartedEventExportedOutputTerminal.DoNotExport},
            { "PFI 0", RfsgStartTriggerExportedOutputTerminal.Pfi0 },
            { "PFI 1", RfsgStartedEventExportedOutputTerminal.Pfi1 },
            { "PFI 4", RfsgStartedEventExportedOutputTerminal.Pfi4 },
            { "PFI 5", RfsgStartedEventExportedOutputTerminal.Pfi5 },
            { "PXI_Trig0", RfsgStartedEventExportedOutputTerminal.PxiTriggerLine0 },
            { "PXI_Trig1", RfsgStartedEventExportedOutputTerminal.PxiTriggerLine1 },
            { "PXI_Trig2", RfsgStartedEventExportedOutputTerminal.PxiTriggerLine2 },
            { "PXI_Trig3", RfsgStartedEventExportedOutputTerminal.PxiTriggerLine3 },
            { "PXI_Trig4", RfsgStartedEventExportedOutputTerminal.PxiTriggerLine4 },
            { "PXI_Trig5", RfsgStartedEventExportedOutputTerminal.PxiTriggerLine5 },
            { "PXI_Trig6", RfsgStartedEventExportedOutputTerminal.PxiTriggerLine6 },
            { "PXIe DStar C", RfsgStartedEventExportedOutputTerminal.PXIeDStarC },
        });

    }
}
