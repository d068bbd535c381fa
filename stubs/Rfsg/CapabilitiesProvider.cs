// Stand-in for the RFSG driver's capability provider
// (NationalInstruments.NIRfsgCapabilities.Internal): the capability JSON of each product the
// jobs use, kept in the data file Capabilities.json.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.NIRfsgCapabilities.Internal
{
    public static class CapabilitiesProvider
    {
        private static readonly Lazy<JObject> _capabilitiesByProductId = new Lazy<JObject>(() =>
        {
            using var reader = new StreamReader(typeof(CapabilitiesProvider).Assembly.GetManifestResourceStream("Capabilities.json"));
            return JObject.Parse(reader.ReadToEnd());
        });

        /// <summary>
        /// The capability JSON of the product; an unknown product id throws.
        /// </summary>
        public static string GetCapabilities(ulong productId)
        {
            var capabilities = _capabilitiesByProductId.Value[productId.ToString()]
                ?? throw new ArgumentException($"No capabilities are known for product id {productId}.", nameof(productId));
            return capabilities.ToString();
        }
    }
}
