/*
 * Reads the baseband associated with a device and expert from a property bag manager that each
 * accessor creates once in its constructor.
 */
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.SystemApi;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class SystemApiAssociationAttributeAccessor
    {
        public static readonly AttributeTag AssocSelectedBaseband = new AttributeTag(0x12019000);

        private readonly PropertyBagManager _propertyBagManager;

        internal SystemApiAssociationAttributeAccessor(string deviceName, string expertName)
        {
            _propertyBagManager = new PropertyBagManager(deviceName, expertName);
        }

        /// <summary>
        /// Looks up AssocSelectedBaseband with an empty-string default and returns true only when
        /// the result is neither null nor empty; when it returns false, the out value holds that
        /// empty or null string.
        /// </summary>
        public bool TryGetAssocSelectedBaseBand(out string associatedBaseband)
        {
            associatedBaseband = _propertyBagManager.GetPropertyOrDefault<string>(AssocSelectedBaseband, string.Empty);
            return !string.IsNullOrEmpty(associatedBaseband);
        }
    }
}
