namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    // Store the Global and Waveform Context attribute Ids for a given info the Attribute Settings Control should display
    internal sealed class WaveformAttributeInfo: RFSigGen.IWaveformAttributeInfo
    {
        /// <summary>
        /// Both ids are stored as given. Nothing here checks them.
        /// </summary>
        public WaveformAttributeInfo(int globalContextAttributeId, int waveformContextAttributeId)
        {
            GlobalContextAttributeId = globalContextAttributeId;
            WaveformContextAttributeId = waveformContextAttributeId;
        }

        public int GlobalContextAttributeId { get; }

        public int WaveformContextAttributeId { get; }
    }
}
