/*
 * Wraps one device's JSON capability parser and builds six capability groups from it. Each group
 * is handed this object so that it can read its keys through the typed getters below.
 */
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RF.Calibration;
using NationalInstruments.InstrumentFramework.RF.Deembedding;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class StaticSourceCapabilities
    {
        public StaticSourceCapabilities(IJsonParser jsonCapabilities)
        {
            // This assignment must come before the groups are built: a group constructor such as
            // TriggerCapabilities reads its values through this instance while it is being
            // constructed, and without it would reach a null parser.
            _jsonCapabilities = jsonCapabilities;

            RFCapabilities = new RFCapabilities(this);
            DeembeddingCapabilities = new DeembeddingCapabilities(this);
            TriggerCapabilities = new TriggerCapabilities(this);
            LOCapabilities = new LOCapabilities(this);
            ArbCapabilities = new ArbCapabilities(this);
            SelfCalCapabilities = new SelfCalCapabilities(this);
        }

        public IRFCapabilities RFCapabilities { get; }

        public IDeembeddingCapabilities DeembeddingCapabilities { get; }

        public ITriggerCapabilities TriggerCapabilities { get; }

        public ILOCapabilities LOCapabilities { get; }

        public IArbCapabilities ArbCapabilities { get; }

        public ISelfCalCapabilities SelfCalCapabilities { get; }

        /// <summary>
        /// Both getters pass the key straight to the parser; this one is the bool case of
        /// GetCapabilityValue.
        /// </summary>
        public bool GetBooleanCapabilityValue(string capabilityKey)
        {
            return _jsonCapabilities.GetValueForKey<bool>(capabilityKey);
        }

        public T GetCapabilityValue<T>(string capabilityKey)
        {
            return _jsonCapabilities.GetValueForKey<T>(capabilityKey);
        }

        private const string PropertyDelimiter = ".";
        private readonly IJsonParser _jsonCapabilities;
    }
}
