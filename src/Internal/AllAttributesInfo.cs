/*
 * Gathers one instance of each attribute-info type behind the IAllAttributesInfo interface. Each
 * instance is created when this object is constructed, and each getter always returns that same
 * instance, so callers share it rather than getting a new one per call.
 */
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
  internal sealed class AllAttributesInfo : IAllAttributesInfo
  {
    public IRFAttributesInfo RFAttributesInfo { get; } = new RFAttributesInfo();
    public ITriggerAttributesInfo TriggerAttributesInfo { get; } = new TriggerAttributesInfo();
    public IArbGenModeAttributesInfo ArbGenModeAttributesInfo { get; } = new ArbGenModeAttributesInfo();
    public IArbAttributesInfo ArbAttributesInfo { get; } = new ArbAttributesInfo();
    public IWaveformAttributesInfo WaveformAttributesInfo { get; } = new WaveformAttributesInfo();
    public IMarkerAttributesInfo MarkerAttributesInfo { get; } = new MarkerAttributesInfo();
    public ILOAttributesInfo LOAttributesInfo { get; } = new LOAttributesInfo();
  }
}
