/*
 * Parses a capabilities JSON string into the static description of an RFSG device. Top-level
 * fields such as driver type, versions and product details are read directly from the parser. The
 * same parser is then handed to StaticSourceCapabilities, which supplies the six nested capability
 * objects exposed by the pass-through properties. Generation modes are translated from strings
 * through a fixed table.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RF.Deembedding;
using NationalInstruments.InstrumentFramework.RF.Calibration;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal sealed class StaticCapabilities : IRfsgStaticCapabilities
    {
        /// <summary>
        /// Recognizes only "CW", "Arb Waveform" and "Script"; other strings cannot be mapped.
        /// </summary>
        private static readonly IDictionary<string, GenerationMode> _jsonValuesForGenerationModes =
            new Dictionary<string, GenerationMode>()
            {
                ["CW"] = RFSigGen.GenerationMode.CW,
                ["Arb Waveform"] = RFSigGen.GenerationMode.ArbWaveform,
                ["Script"] = RFSigGen.GenerationMode.Script
            };

        private const string PropertyDelimiter = ".";
        private const bool DeviceIsDiscoverableWhenKeyIsMissing = false;

        private readonly StaticSourceCapabilities _staticSourceCapabilities;

        public StaticCapabilities(string capabilities)
        {
            // When parsing throws JsonReaderException, properties not yet assigned keep their
            // defaults and _staticSourceCapabilities stays null, so the capability pass-through
            // properties are only usable after a successful parse.
            try
            {
                var staticCapabilities = new JsonParser(capabilities);

                DriverType = staticCapabilities.GetValueForKey<string>("Driver Type");
                ProductName = staticCapabilities.GetValueForKey<string>("Product Name");
                DriverVersion = staticCapabilities.GetValueForKey<double>("Driver Version");
                FormatVersion = staticCapabilities.GetValueForKey<double>("Format Version");
                ProductID = staticCapabilities.GetValueForKey<string>("Product ID");
                ExpertName = staticCapabilities.GetValueForKey<string>("Expert Name");
                SimulationSetup = staticCapabilities.GetValueForKey<string>("Simulation Setup");
                // The only lookup here that supplies a default; when the key is absent, the folder
                // name is the empty string.
                CustomBitfilesFolderName = staticCapabilities.TryGetValueForKeyOrDefault("Custom Bitfiles Folder Name",
                    string.Empty);
                GenerationModesSupported =
                    GetGenerationModesSupported(staticCapabilities);

                // Hard-coded rather than read from the capabilities JSON.
                RuntimeRegistryKeyLocation = @"NI-RFSG\Run-Time";
                // Created last and from the same parser, so every nested capability object reads
                // from the document already parsed above.
                _staticSourceCapabilities = new StaticSourceCapabilities(staticCapabilities);
            }
            catch (JsonReaderException)
            {
                // Ignore. This will happen when capabilities is an empty string.
            }            
        }

        #region Public Properties
        public string DriverType { get; }

        public string ProductName { get; }

        public string RuntimeRegistryKeyLocation { get; }

        public string ExpertName { get; }

        public double DriverVersion { get; }

        public double FormatVersion { get; }

        public string ProductID { get; }

        public string SimulationSetup { get; }

        public string CustomBitfilesFolderName { get; }

        /// <summary>
        /// This and the next five properties forward to _staticSourceCapabilities on every read.
        /// </summary>
        public IRFCapabilities RFCapabilities => _staticSourceCapabilities.RFCapabilities;

        public IDeembeddingCapabilities DeembeddingCapabilities => _staticSourceCapabilities.DeembeddingCapabilities;

        public ITriggerCapabilities TriggerCapabilities => _staticSourceCapabilities.TriggerCapabilities;

        public ILOCapabilities LOCapabilities => _staticSourceCapabilities.LOCapabilities;

        public IArbCapabilities ArbCapabilities => _staticSourceCapabilities.ArbCapabilities;

        public ISelfCalCapabilities SelfCalCapabilities => _staticSourceCapabilities.SelfCalCapabilities;

        public bool IsExperimentalDevice => false;

        public IEnumerable<GenerationMode> GenerationModesSupported { get; }

        #endregion
        /// <summary>
        /// Select is deferred, so strings are mapped when the result is enumerated. For example,
        /// ["CW", "Script"] yields CW then Script. An unrecognized mode throws KeyNotFoundException
        /// at enumeration, not during construction.
        /// </summary>
        private static IEnumerable<GenerationMode> GetGenerationModesSupported(JsonParser jsonCapabilities)
        {
            return jsonCapabilities.GetValueForKey<IEnumerable<string>>("Generation Modes Supported")
                .Select(genModeSupported => _jsonValuesForGenerationModes[genModeSupported]);            
        }
    }
}
