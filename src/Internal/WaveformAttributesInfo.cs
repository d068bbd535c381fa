/*
 * Supplies the driver attribute IDs the waveform settings use. Four attributes each pair a
 * global-context ID with a waveform-context ID in a WaveformAttributeInfo, while blanking has only
 * a waveform-context ID plus a converter between WaveformBlanking and its driver integer.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class WaveformAttributesInfo : IWaveformAttributesInfo
    {
        /// <summary>
        /// Global-context and waveform-context IDs are kept as separate constants and combined
        /// pairwise in the properties below; swapping the two arguments of a pair would address the
        /// wrong context.
        /// </summary>
        private const int IQRateGlobalContextAttributeID = 1250452;
        private const int PaprGlobalContextAttributeID = 1150132;
        private const int RuntimeScalingGlobalContextAttributeID = 1150025;
        private const int SignalBandwidthGlobalContextAttributeID = 1150007;
        private const int IQRateWaveformContextAttributeID = 1150263;
        private const int PaprWaveformContextAttributeID = 1150266;
        private const int RuntimeScalingWaveformContextAttributeID = 1150265;
        private const int SignalBandwidthWaveformContextAttributeID = 1150264;
        private const int BlankingWaveformContextAttributeID = 1150278;

        public IWaveformAttributeInfo IQRateAttributeInfo { get; } = new WaveformAttributeInfo(
            IQRateGlobalContextAttributeID,
            IQRateWaveformContextAttributeID);

        public IWaveformAttributeInfo PaprAttributeInfo { get; } = new WaveformAttributeInfo(
            PaprGlobalContextAttributeID,
            PaprWaveformContextAttributeID);

        public IWaveformAttributeInfo RuntimeScalingAttributeInfo { get; } = new WaveformAttributeInfo(
            RuntimeScalingGlobalContextAttributeID,
            RuntimeScalingWaveformContextAttributeID);

        public IWaveformAttributeInfo SignalBandwidthAttributeInfo { get; } = new WaveformAttributeInfo(
            SignalBandwidthGlobalContextAttributeID,
            SignalBandwidthWaveformContextAttributeID);

        /// <summary>
        /// Uses the static _blankingConverter declared below; this is safe because static field
        /// initializers run before any instance initializer of the class.
        /// </summary>
        public IEnumAttributeInfo<WaveformBlanking, int> BlankingAttributeInfo { get; } = new EnumAttributeInfo<WaveformBlanking, int>(
            BlankingWaveformContextAttributeID, _blankingConverter);

        /// <summary>
        /// Disabled maps to 0 and Enabled to 1; no other WaveformBlanking value is present in the
        /// table.
        /// </summary>
        private static readonly IDriverValueConverter<WaveformBlanking, int> _blankingConverter =
            DriverValueConverterFactory.Create(new Dictionary<WaveformBlanking, int>
            {
                [WaveformBlanking.Disabled] = 0,
                [WaveformBlanking.Enabled] = 1
            });
    }
}
