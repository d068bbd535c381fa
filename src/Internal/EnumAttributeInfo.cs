/*
 * Pairs a driver attribute ID, which the AttributeInfo base stores, with a converter between model
 * values of TModelType and driver values of TDriverType. Enum-like attributes therefore carry
 * their value mapping together with their ID.
 */
using NationalInstruments.InstrumentFramework.RFSigGen;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    // Point of decoupling between the Discovery agnostic RFSigGen layer and the Discovery specific DriverValueConverter
    internal sealed class EnumAttributeInfo<TModelType, TDriverType> : AttributeInfo, IEnumAttributeInfo<TModelType, TDriverType>
    {
        public EnumAttributeInfo(
            int attributeId,
            IDriverValueConverter<TModelType, TDriverType> modelToDriverValueConverter) : base(attributeId)
        {
            // The converter is set once here and is read-only afterward. The constructor does not
            // check for null, so a null converter is stored as given.
            ModelToDriverValueConverter = modelToDriverValueConverter;
        }

        public IDriverValueConverter<TModelType, TDriverType> ModelToDriverValueConverter { get; }
    }
}
