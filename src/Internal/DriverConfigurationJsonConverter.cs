/*
 * Converts a string-to-string map to and from a JSON object string with Json.NET; the two methods
 * are inverses, so a map saved with GetConfigurationCollection reads back through
 * GetConfigurationForSourceNameDictionary.
 */
namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    internal static class DriverConfigurationJsonConverter
    {
        public static IDictionary<string, string> GetConfigurationForSourceNameDictionary(string configurationCollection)
        {
            return JsonConvert.DeserializeObject<IDictionary<string, string>>(configurationCollection);
        }

        public static string GetConfigurationCollection(IDictionary<string, string> configurationForSourceName)
        {
            return JsonConvert.SerializeObject(configurationForSourceName);
        }
    }
}
