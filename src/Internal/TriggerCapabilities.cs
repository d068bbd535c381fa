/*
 * Reads the start-trigger support flag once, at construction, from the owner's capability JSON
 * under the key built from "Start Trigger Supported" and "Trigger Capabilities.", then exposes it
 * unchanged.
 */
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class TriggerCapabilities : ITriggerCapabilities
    {
        public TriggerCapabilities(StaticSourceCapabilities owner)
        {
            StartTriggerSupported = owner.GetBooleanCapabilityValue(JsonParser.CreateQualifiedString("Start Trigger Supported", "Trigger Capabilities."));
        }

        public bool StartTriggerSupported { get; }
    }
}
