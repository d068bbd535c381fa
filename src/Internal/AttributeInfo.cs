/*
 * Immutable holder that exposes a driver attribute ID through IAttributeInfo, set only in the
 * constructor.
 */
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal class AttributeInfo : IAttributeInfo
    {
        public AttributeInfo(int attributeId)
        {
            this.AttributeId = attributeId;
        }


        public int AttributeId { get; }
    }
}
