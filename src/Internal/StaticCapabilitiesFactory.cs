using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    /// <summary>
    /// Builds and caches the static capabilities of a signal generator. It is a process-wide cache
    /// keyed by product ID, and every member that does work is static.
    /// </summary>
    internal sealed class StaticCapabilitiesFactory
    {
        private StaticCapabilitiesFactory()
        {
        }

        /// <summary>
        /// Devices with the same effective product ID share one cached instance, so a later call
        /// for the same ID returns the first object built. The dictionary has no locking, so two
        /// callers missing on the same ID at the same time can race and Add can throw on the
        /// duplicate key.
        /// </summary>
        public static IRfsgStaticCapabilities GetCapabilities(ulong modelNumber, IEnumerable<string> associatedModelNames)
        {
            // The key is the product ID when the associated modules map to one, and otherwise the
            // raw model number. A plain model number and a mapped product ID therefore share one
            // key space.
            ulong productID = GetProductID(modelNumber, associatedModelNames);

            if (_cache.TryGetValue(productID, out StaticCapabilities staticCapabilities))
                return staticCapabilities;

            // Capabilities are loaded only on a cache miss. Whatever the provider throws for an
            // unknown ID reaches the caller, and nothing is cached for that ID.
            staticCapabilities = new StaticCapabilities(NationalInstruments.NIRfsgCapabilities.Internal.CapabilitiesProvider.GetCapabilities(productID));
            _cache.Add(productID, staticCapabilities);
            return staticCapabilities;
        }

        /// <summary>
        /// Falls back to the model number whenever no module combination matches, including when
        /// the module names are null.
        /// </summary>
        private static ulong GetProductID(ulong modelNumber, IEnumerable<string> associatedModelNames)
        {
            if (TryGetProductIDWithAssociatedModels(modelNumber, associatedModelNames, out uint productID))
                return productID;

            return modelNumber;
        }

        private static bool TryGetProductIDWithAssociatedModels(ulong modelNumber, IEnumerable<string> associatedModelNames, out uint productID)
        {
            // The out value is set before any return, so callers always get a defined value even
            // when this returns false.
            productID = 0;
            // There could be exceptions in the scenarios where the provided modelNumber is not by itself 0x7A95 i.e. NI 5840, NI 5841, NI 5830, NI 5643 when used with different
            // modules. Where there exist a corresponding 28-bit product ID (used by other backends to get capabilities), that is used as a preferred key to get the capabilities from
            // the JSON API (CapabilitiesProvider). We should, ideally, be using the product ID wherever we could. However, users usually do not have names of all the associated
            // modules thereby not allowing us to obtain the product ID. In this case, we simply rely on the modelNumber, which is what most of our drivers exhibit today.
            if (associatedModelNames == null)
                return false;

            // A key matches when every one of its model fragments appears as a substring of some
            // associated name. For example, names {"NI 5633", "NI 5544"} match both {"5633"} and
            // {"5633","5544"}. An empty name list matches no key here, because every key lists at
            // least one fragment.
            var validKeys = _modelNumberWithAssociatedModelsToProductIDMap.Keys.Where(key => key.Item1 == modelNumber && key.Item2.All(model => associatedModelNames.Any(name => name.Contains(model))));
            // The query is deferred, so Any and the ordering below each run the scan again over
            // the map.
            if (validKeys.Any())
            {
                // In order to make sure the right key is selected, we pick any key with more number of model names
                var validKey = validKeys.OrderByDescending(key => key.Item2.Count()).First();

                // The key comes from the map's own Keys, so the lookup uses the same array
                // instance. A new array with the same contents would not be found, because tuple
                // equality compares the arrays by reference.
                productID = _modelNumberWithAssociatedModelsToProductIDMap[validKey];

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The constructor is private, so this is the only instance. All state lives in static
        /// fields.
        /// </summary>
        public static StaticCapabilitiesFactory Instance { get; } = new StaticCapabilitiesFactory();

        /// <summary>
        /// Entries are never removed, so the cache lives for the whole process.
        /// </summary>
        private static readonly Dictionary<ulong, StaticCapabilities> _cache = new Dictionary<ulong, StaticCapabilities>();
        /// <summary>
        /// With model 31413, the pair "5633"+"5544" gives 0x0104, while "5633" alone gives 0x0103.
        /// The most specific match wins because the longest fragment list is picked.
        /// </summary>
        private static readonly Dictionary<(ulong, IEnumerable<string>), uint> _modelNumberWithAssociatedModelsToProductIDMap = new Dictionary<(ulong, IEnumerable<string>), uint>()
        {
           { new (31413, new[] {"5585"}), 0x0101 },
           { new (31413, new[] {"5633"}), 0x0103 },
           { new (31413, new[] {"5633", "5544"}), 0x0104 },
           { new (31413, new[] {"5633", "5546"}), 0x0105 }
        };
    }
}
