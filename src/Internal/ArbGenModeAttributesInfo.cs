/*
 * Supplies the two driver attribute IDs for waveform repetition in ARB generation mode, whether
 * the repeat count is finite and the count itself, each wrapped once in an AttributeInfo.
 */
using NationalInstruments.InstrumentFramework.JallaTra;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class ArbGenModeAttributesInfo : IArbGenModeAttributesInfo
    {
        private const int IsWaveformRepeatCountFiniteAttributeID = 1150157;
        private const int WaveformRepeatCountAttributeID = 1150158;

        public IAttributeInfo IsWaveformRepeatCountFiniteAttributeInfo { get; } = new AttributeInfo(IsWaveformRepeatCountFiniteAttributeID);

        public IAttributeInfo WaveformRepeatCountAttributeInfo { get; } = new AttributeInfo(WaveformRepeatCountAttributeID);
    }
}
