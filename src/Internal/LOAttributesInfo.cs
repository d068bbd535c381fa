/*
 * Supplies the descriptors for the LO and upconverter attributes. Each property holds a driver
 * attribute ID, and the enum-like ones also hold a converter built from a fixed table that pairs
 * model values with driver values. The ID constants and converter tables are static and shared by
 * every instance. The properties are built per instance by initializers and cannot be reassigned.
 */
using NationalInstruments.InstrumentFramework.RFSigGen;
using NationalInstruments.ModularInstruments.NIRfsg;
using System;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class LOAttributesInfo : ILOAttributesInfo
    {
        public LOAttributesInfo()
        {
        }

        /// <summary>
        /// Each ID is passed unchanged to a descriptor, so the constants must stay distinct. Two
        /// properties built from one ID would address the same driver attribute.
        /// </summary>
        private const int UpconverterFrequencyOffsetModeAttributeID = 1150248;

        private const int UpconverterCenterFrequencyAttributeID = 1154098;

        private const int UpconverterFrequencyOffsetAttributeID = 1150160;

        private const int LOSourceAttributeID = 1150150;

        // Attribute RFSMX_LOFrequencyStepSize (1150151)
        private const int LOFrequencyStepSizeAttributeID = 1150151;

        // Attribute RFSMX_LOVCOFrequencyStepSize (1150257)
        private const int LOVcoFrequencyStepSizeAttributeID = 1150257;

        // Attribute RFSMX_LOPLLFractionalModeEnabled (1150152)
        private const int LOPllFractionalModeEnabledAttributeID = 1150152;

        // Attribute RFSMX_LOFrequency (1150199)
        private const int LOFrequencyAttributeID = 1150199;

        // Attribute RFSMX_LOInPower (1150067)
        private const int LOInPowerAttributeID = 1150067;

        // Attribute RFSMX_LOOutEnabled (1150013)
        private const int LOOutEnabledAttributeID = 1150013;

        // Attribute RFSMX_LOOutPower (1150066)
        private const int LOOutPowerAttributeID = 1150066;

        // Attribute RFSMX_RFInLOOutExportEnabled (1150243)
        private const int RFInLOExportEnabledAttributeID = 1150243;

        // Attribute RFSMX_LOOutExportConfigureFromRFSA (1150242)
        private const int LOOutExportConfigureFromRfsaAttributeID = 1150242;

        private const int LoopBandwidthAttributeID = 1150027;

        /// <summary>
        /// This initializer reads a static converter declared further down. Static field
        /// initializers run before any instance is constructed, so the converter is already set
        /// when this instance initializer runs, whatever the textual order.
        /// </summary>
        public IEnumAttributeInfo<FrequencyOffsetMode, int> UpconverterFrequencyOffsetModeAttributeInfo { get; }
            = new EnumAttributeInfo<FrequencyOffsetMode, int>(UpconverterFrequencyOffsetModeAttributeID,
                                                                _upconverterFrequencyOffsetModeConverter);

        // RFSMX_UpconverterCenterFrequency
        public IAttributeInfo UpconverterCenterFrequencyAttributeInfo { get; }
            = new AttributeInfo(UpconverterCenterFrequencyAttributeID);

        // RFSMX_UpconverterFrequencyOffset
        public IAttributeInfo UpconverterFrequencyOffsetAttributeInfo { get; }
            = new AttributeInfo(UpconverterFrequencyOffsetAttributeID);

        /// <summary>
        /// Plain descriptors like this one carry only an ID and no converter table.
        /// </summary>
        public IAttributeInfo LOFrequencyStepSizeAttributeInfo { get; }
            = new AttributeInfo(LOFrequencyStepSizeAttributeID);

        public IAttributeInfo LOVcoFrequencyStepSizeAttributeInfo { get; }
            = new AttributeInfo(LOVcoFrequencyStepSizeAttributeID);

        /// <summary>
        /// Fractional mode uses the table declared below, which maps False to 0 and True to 1.
        /// </summary>
        public IEnumAttributeInfo<LOPllFractionalModeEnabled, int> LOPllFractionalModeEnabledAttributeInfo { get; }
            = new EnumAttributeInfo<LOPllFractionalModeEnabled, int>(LOPllFractionalModeEnabledAttributeID,
                                                                        _loPllFractionalModeEnabledConverter);

        public IAttributeInfo LOFrequencyAttributeInfo { get; }
            = new AttributeInfo(LOFrequencyAttributeID);

        public IAttributeInfo LOInPowerAttributeInfo { get; }
            = new AttributeInfo(LOInPowerAttributeID);

        public IAttributeInfo LOOutEnabledAttributeInfo { get; }
            = new AttributeInfo(LOOutEnabledAttributeID);

        public IAttributeInfo LOOutPowerAttributeInfo { get; }
            = new AttributeInfo(LOOutPowerAttributeID);

        /// <summary>
        /// This table also has an Invalid entry, so three model values map here instead of two.
        /// </summary>
        public IEnumAttributeInfo<RFInLOExportEnabled, int> RFInLOExportEnabledAttributeInfo { get; }
            = new EnumAttributeInfo<RFInLOExportEnabled, int>(RFInLOExportEnabledAttributeID,
                                                                _rfInLOExportEnabledConverter);

        /// <summary>
        /// Both sides are strings: readable model names such as "Onboard" pair with the driver's
        /// RfsgLocalOscillatorSource constants.
        /// </summary>
        public IEnumAttributeInfo<string, string> LOSourceAttributeInfo { get; }
            = new EnumAttributeInfo<string, string>(LOSourceAttributeID,
                                                    _loSourceConverter);

        /// <summary>
        /// Maps only False and True, to 0 and 1.
        /// </summary>
        public IEnumAttributeInfo<LOOutExportConfigureFromRfsa, int> LOOutExportConfigureFromRfsaAttributeInfo { get; }
            = new EnumAttributeInfo<LOOutExportConfigureFromRfsa, int>(LOOutExportConfigureFromRfsaAttributeID,
                                                                        _loOutExportConfigureFromRfsaConverter);

        /// <summary>
        /// Uses the loop bandwidth table, where Auto is 0, not -1 as in the offset-mode table.
        /// </summary>
        public IEnumAttributeInfo<LoopBandwidth, int> LoopBandwidthAttributeInfo { get; }
            = new EnumAttributeInfo<LoopBandwidth, int>(LoopBandwidthAttributeID,
                                                        _loopBandwidthConverter);

        /// <summary>
        /// Auto pairs with -1, Manual with 1 and ManualPositive5001Hz with 5001. Keys must be
        /// unique: the collection initializer calls Add, which throws on a duplicate. Because this
        /// is a static initializer, that failure would surface as a TypeInitializationException on
        /// first use of the type.
        /// </summary>
        private static readonly IDriverValueConverter<FrequencyOffsetMode, int> _upconverterFrequencyOffsetModeConverter =
            DriverValueConverterFactory.Create(new Dictionary<FrequencyOffsetMode, int>
            {
                { FrequencyOffsetMode.Auto, -1 },
                { FrequencyOffsetMode.Manual, 1 },
                { FrequencyOffsetMode.ManualPositive5001Hz, 5001 }
            });

        /// <summary>
        /// Invalid has its own driver value, -2, distinct from False (0) and True (1). Enum members
        /// not listed here have no entry in the table.
        /// </summary>
        private static readonly IDriverValueConverter<RFInLOExportEnabled, int> _rfInLOExportEnabledConverter =
            DriverValueConverterFactory.Create(new Dictionary<RFInLOExportEnabled, int>
            {
                { RFInLOExportEnabled.Invalid, -2 },
                { RFInLOExportEnabled.False, 0 },
                { RFInLOExportEnabled.True, 1 }
            });

        private static readonly IDriverValueConverter<LOPllFractionalModeEnabled, int> _loPllFractionalModeEnabledConverter =
            DriverValueConverterFactory.Create(new Dictionary<LOPllFractionalModeEnabled, int>
            {
                { LOPllFractionalModeEnabled.False, 0 },
                { LOPllFractionalModeEnabled.True, 1 }
            });

        /// <summary>
        /// Keys are matched with the default case-sensitive string comparison, so the spelling must
        /// match exactly. For example, "LO In" pairs with RfsgLocalOscillatorSource.LOIn, while
        /// "LOIn" or "lo in" has no entry.
        /// </summary>
        private static readonly IDriverValueConverter<string, string> _loSourceConverter =
            DriverValueConverterFactory.Create(new Dictionary<string, string>
            {
                { "Onboard", RfsgLocalOscillatorSource.Onboard },
                { "LO In", RfsgLocalOscillatorSource.LOIn },
                { "Secondary", RfsgLocalOscillatorSource.Secondary },
                { "SG SA Shared", RfsgLocalOscillatorSource.SGSAShared },
                { "Auto SG SA Shared", RfsgLocalOscillatorSource.AutomaticSGSAShared }
            });

        /// <summary>
        /// Same shape as the fractional-mode table: False pairs with 0 and True with 1.
        /// </summary>
        private static readonly IDriverValueConverter<LOOutExportConfigureFromRfsa, int> _loOutExportConfigureFromRfsaConverter =
            DriverValueConverterFactory.Create(new Dictionary<LOOutExportConfigureFromRfsa, int>
            {
                { LOOutExportConfigureFromRfsa.False, 0 },
                { LOOutExportConfigureFromRfsa.True, 1 },
            });

        /// <summary>
        /// Auto pairs with 0, Wide with 1 and Narrow with 2. These numbers are specific to this
        /// attribute: the offset-mode table uses -1 for its Auto.
        /// </summary>
        private static readonly IDriverValueConverter<LoopBandwidth, int> _loopBandwidthConverter =
        DriverValueConverterFactory.Create(new Dictionary<LoopBandwidth, int>
        {
            { LoopBandwidth.Auto, 0 },
            { LoopBandwidth.Wide, 1 },
            { LoopBandwidth.Narrow, 2 },
        });
    }
}
