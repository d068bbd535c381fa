/*
 * Maps each ARB setting exposed through IArbAttributesInfo to a fixed numeric driver attribute ID
 * by wrapping that ID in an AttributeInfo. Overflow error reporting and offset units are
 * enum-valued, so they use EnumAttributeInfo, which pairs the ID with a converter between the
 * framework enum and the driver's integer values. Every property is get-only and set once when the
 * object is built, so callers always see the same instances.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class ArbAttributesInfo : IArbAttributesInfo
    {
        /// <summary>
        /// Each ID is used by exactly one property below and is passed to its AttributeInfo
        /// unchanged.
        /// </summary>
        private const int ArbCarrierFrequencyAttributeID = 1150015;
        private const int ArbSampleClockRateAttributeID = 1150031;
        private const int DeviceInstantaneousBandwidthAttributeID = 1150226;
        private const int DigitalGainAttributeID = 1150204;
        private const int HostDmaBufferSizeAttributeID = 1150239;
        private const int IQSwapAttributeID = 1250404;
        private const int OverflowErrorReportingAttributeID = 1150228;
        private const int EventsDelayAttributeID = 1150154;
        private const int AbsoluteDelayAttributeID = 1150225;
        private const int RelativeDelayAttributeID = 1150220;
        private const int IQImpairmentEnabledAttributeID = 1150069;
        private const int OffsetUnitsAttributeID = 1150081;
        private const int IOffsetAttributeID = 1150070;
        private const int QOffsetAttributeID = 1150071;
        private const int GainImbalanceAttributeID = 1150072;
        private const int IQSkewAttributeID = 1150073;

        /// <summary>
        /// Static, so this converter is built once from the dictionary and shared by all instances;
        /// only these two members have entries, for example Warning gives 1301 and Disabled gives
        /// 1302.
        /// </summary>
        private static readonly IDriverValueConverter<OverflowErrorReporting, int> _overflowErrorReportingToIntConverter = DriverValueConverterFactory.Create<OverflowErrorReporting, int>(new Dictionary<OverflowErrorReporting, int>
        {
            { OverflowErrorReporting.Warning, 1301 },
            { OverflowErrorReporting.Disabled, 1302 }
        });

        /// <summary>
        /// Same pattern for offset units: Percent gives 11000 and Volts gives 11001; other Units
        /// members have no entry in this dictionary.
        /// </summary>
        private static readonly IDriverValueConverter<Units, int> _offsetUnitsToIntConverter = DriverValueConverterFactory.Create<Units, int>(new Dictionary<Units, int>
        {
            { Units.Percent, 11000 },
            { Units.Volts, 11001 }
        });

        /// <summary>
        /// Get-only auto-properties are initialized once per instance, so repeated reads return the
        /// same AttributeInfo object.
        /// </summary>
        public IAttributeInfo ArbCarrierFrequencyAttributeInfo { get; } = new AttributeInfo(ArbCarrierFrequencyAttributeID);

        public IAttributeInfo ArbSampleClockRateAttributeInfo { get; } = new AttributeInfo(ArbSampleClockRateAttributeID);

        public IAttributeInfo DeviceInstantaneousBandwidthAttributeInfo { get; } = new AttributeInfo(DeviceInstantaneousBandwidthAttributeID);

        public IAttributeInfo DigitalGainAttributeInfo { get; } = new AttributeInfo(DigitalGainAttributeID);

        public IAttributeInfo HostDmaBufferSizeAttributeInfo { get; } = new AttributeInfo(HostDmaBufferSizeAttributeID);

        public IAttributeInfo IQSwapAttributeInfo { get; } = new AttributeInfo(IQSwapAttributeID);

        /// <summary>
        /// Enum-valued setting: it carries the converter as well as the ID, so enum values can be
        /// turned into the driver's integers.
        /// </summary>
        public IEnumAttributeInfo<OverflowErrorReporting, int> OverflowErrorReportingAttributeInfo { get; } = new EnumAttributeInfo<OverflowErrorReporting, int>(OverflowErrorReportingAttributeID, _overflowErrorReportingToIntConverter);

        public IAttributeInfo EventsDelayAttributeInfo { get; } = new AttributeInfo(EventsDelayAttributeID);

        public IAttributeInfo AbsoluteDelayAttributeInfo { get; } = new AttributeInfo(AbsoluteDelayAttributeID);

        public IAttributeInfo RelativeDelayAttributeInfo { get; } = new AttributeInfo(RelativeDelayAttributeID);

        public IAttributeInfo IQImpairmentEnabledAttributeInfo { get; } = new AttributeInfo(IQImpairmentEnabledAttributeID);

        /// <summary>
        /// Enum-valued like the overflow setting, using the Units converter.
        /// </summary>
        public IEnumAttributeInfo<Units, int> OffsetUnitsAttributeInfo { get; } = new EnumAttributeInfo<Units, int>(OffsetUnitsAttributeID, _offsetUnitsToIntConverter);

        public IAttributeInfo IOffsetAttributeInfo { get; } = new AttributeInfo(IOffsetAttributeID);

        public IAttributeInfo QOffsetAttributeInfo { get; } = new AttributeInfo(QOffsetAttributeID);

        public IAttributeInfo GainImbalanceAttributeInfo { get; } = new AttributeInfo(GainImbalanceAttributeID);

        public IAttributeInfo IQSkewAttributeInfo { get; } = new AttributeInfo(IQSkewAttributeID);
    }
}
