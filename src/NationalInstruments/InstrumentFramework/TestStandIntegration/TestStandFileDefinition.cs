/*
 * Gathers, as compile-time constants, the names and keys used by the configuration files that
 * InstrumentStudio exchanges with TestStand. They cover file extensions, plugin identifiers, keys
 * for version, session, pin and driver data, driver names and numeric instrument identifiers, and
 * the exact spellings stored for scope measurement, FFT, math and FGen settings. Because they are
 * const, each value is copied into every calling assembly at build time, so any change needs all
 * callers rebuilt. These strings are lookup keys, so a changed spelling no longer matches keys
 * already stored in files. The class has no access modifier, which makes it internal.
 */
namespace NationalInstruments.InstrumentFramework.TestStandIntegration
{
    // It not completely clear why test stand defines these things as strings instead of Enumerations.
    static class TestStandFileDefinition
    {
        #region Constants

        // Application level file definition
        public const string InstrumentStudioApplicationName = "InstrumentStudio";
        /// <summary>
        /// Both extensions include the leading dot. The pin-aware extension goes with the pin-aware
        /// plugin identifier below.
        /// </summary>
        public const string ConfigurationFileExtension = ".instudioTask";
        public const string PinAwareConfigurationFileExtension = ".measconfig";

        // Keys used to access the configuration
        public const string ConfigurationPluginIdentifier = "{B6E2A126-04EB-4D58-998D-5C56B28D02F3}";
        /// <summary>
        /// The plugin identifiers are held as strings in braced GUID form, so the braces and letter
        /// case are part of the value as written.
        /// </summary>
        public const string PinAwareConfigurationPluginIdentifier = "{0F5FF741-996D-4375-B943-7E751C9F058C}";

        // Keys used to access the data
        public const string ApplicationNameKey = "ApplicationName";
        /// <summary>
        /// VersionKey and OldestCompatibleVersionKey name two separate values: the version a file
        /// was written with and the oldest version listed as able to read it.
        /// </summary>
        public const string ApplicationVersionKey = "ApplicationVersion";
        public const string VersionInformationKey = "VersionInformation";
        public const string VersionKey = "Version";
        public const string OldestCompatibleVersionKey = "OldestCompatibleVersion";
        public const string TimestampKey = "Timestamp";
        /// <summary>
        /// PluginIdentifierKey is the key under which a file stores one of the plugin identifier
        /// strings above.
        /// </summary>
        public const string PluginIdentifierKey = "PluginIdentifier";
        public const string FileNameKey = "FileName";
        public const string FileExtensionKey = "FileExtension";
        /// <summary>
        /// The stored key is just "File", not "FileContent", whereas FileNameKey and
        /// FileExtensionKey use the same text as their constant names.
        /// </summary>
        public const string FileContentKey = "File";
        public const string PotentialSessionsCountKey = "PotentialSessionsCount";
        public const string PotentialSessionsKey = "PotentialSessions";
        /// <summary>
        /// Its value is one of the int InstrumentIdentifier constants below, for example 3 for the
        /// DMM.
        /// </summary>
        public const string InstrumentIdentifierKey = "InstrumentIdentifier"; // Int representing driver type
        public const string InstrumentTypeKey = "InstrumentType"; // String instrument identifier (same as DriverName but we fill them with different values)
        /// <summary>
        /// Values stored under this key come from the DriverName constants below, such as
        /// "NI-RFSG".
        /// </summary>
        public const string DriverNameKey = "DriverName"; // String instrument identifier (same as InstrumentType)
        public const string DriverVersionKey = "DriverVersion";
        public const string ResourceNameKey = "ResourceName";
        public const string RuntimeRegistryLocationKey = "RuntimeRegistryLocation";
        public const string LocationKey = "Location";
        public const string ModelNameKey = "ModelName";
        public const string SessionChannelsKey = "SessionChannels"; // comma-separated string. Corresponds to InitialChannelSettings from exported test configuration.
        public const string EnabledChannelsKey = "EnabledChannels";

        // Driver Session Plugin Data
        public const string DriverOptionStringKey = "DriverOptionString";

        // Sessions have a comma-separated string of key/value pairs:
        // Simulate=1, DriverSetup=<driver setup>
        // Where:
        // "Simulate=1" tells the driver to simulate the device
        // "DriverSetup=<driver setup>" is the path to the simulation setup file (e.g. modular_instruments/kernel/nirmx/s/static/niSC4068.xml)
        //
        // See The NI Switch Executive IVI Driver Help
        public const string SimulatedSessionDriverOptionStringFormat = "Simulate=1, DriverSetup={0}";

        /// <summary>
        /// Holds the per-driver settings object; its attribute entries are read with the attribute
        /// keys that follow.
        /// </summary>
        public const string DriverConfigurationKey = "DriverConfiguration";

        // Driver Configuration Data. Currently used with NI-DMM only.
        public const string AttributeListKey = "AttributeList";
        /// <summary>
        /// Each attribute entry carries its full name and its current value as formatted text. A
        /// channel-based attribute also carries the channel it applies to.
        /// </summary>
        public const string AttributeFullNameKey = "FullName";
        public const string AttributeFormattedCurrentValueKey = "FormattedCurrentValue";
        public const string AttributeIsChannelBasedKey = "IsChannelBased";
        public const string AttributeChannelKey = "Channel";

        // Define these strings specific to the instruments
        public const string UnknownChassisNumber = "0";
        /// <summary>
        /// Unknown chassis number and slot are both the string "0", not null or empty, so a stored
        /// "0" has to be read as unknown rather than as an actual slot zero.
        /// </summary>
        public const string UnknownChassisSlot = "0";
        public const string InstrumentStudioRoundTripProjectName = "EditConfigurationFromTestStand";
        /// <summary>
        /// Each driver name keeps the "NI-" prefix and its mixed case exactly as stored, for
        /// example "NI-DCPower" and "NI-FGEN".
        /// </summary>
        public const string DriverNameDmm = "NI-DMM";
        public const string DriverNameScope = "NI-SCOPE";
        public const string DriverNameDcPower = "NI-DCPower";
        public const string DriverNameFgen = "NI-FGEN";
        public const string DriverNameRFSigGen = "NI-RFSG";
        /// <summary>
        /// The two RMX names do not follow the "NI-" plus driver pattern used by the others; they
        /// use "NI-RMX" followed by a function name.
        /// </summary>
        public const string DriverNameRmx410x = "NI-RMXPowerSupply";
        public const string DriverNameRmx400x = "NI-RMXElectronicLoad";

        // Custom Panel Plugins Data
        public const string IsCustomPanelKey = "IsCustomPanel";
        public const string CustomPluginDescriptionKey = "Description";
        public const string CustomPluginLongDescriptionKey = "LongDescription";
        public const string CustomPluginPanelNameKey = "PanelName";
        public const string CustomPluginPanelRuntimeConfigurationKey = "PanelRuntimeConfiguration";

        // These values must be unique and define each instrument type supporting file import/export.
        // Site email noise scripts use NIScope (1) NIDCPower (2), NIDMM (3) and NIFGen(4).
        public const int InstrumentIdentifierScope = 1;
        public const int InstrumentIdentifierDcPower = 2;
        public const int InstrumentIdentifierDmm = 3;
        public const int InstrumentIdentifierFgen = 4;

        //Below values are used by 3rd parties and client applications. Please donot modify or delete any existing values. If required, then add new.
        public const int InstrumentIdentifierRmx410x = 99999;
        /// <summary>
        /// The identifiers do not form a continuous range: 1 to 4 for scope, DC power, DMM and
        /// FGen, then 6 for the RMX electronic load, 99999 for the RMX power supply and 314 for
        /// custom panels. A new value must differ from every one of these.
        /// </summary>
        public const int InstrumentIdentifierRmx400x = 6;
        public const int InstrumentIdentifierCustomPanel = 314;
        public const string ExportItemSeparator = ", "; // This is the exact separator specified by TestStand for import
        public const string ChannelStringKey = "ChannelString";
        public const string SessionDescriptionKey = "SessionDescription";
        public const string IsCxpSessionKey = "IsCxpSession";
        public const string DriverSessionPluginIdentifierKey = "DriverSessionPluginIdentifier";
        public const string SessionIdentifierKey = "SessionIdentifier";
        /// <summary>
        /// An attribute entry uses the Id, Name and Value keys. ValueContainsPinNameKey marks an
        /// entry whose value holds a pin name.
        /// </summary>
        public const string AttributesKey = "Attributes";
        public const string DriverAttributeIdKey = "Id";
        public const string DriverAttributeNameKey = "Name";
        public const string DriverAttributeValueKey = "Value";
        public const string ValueContainsPinNameKey = "ValueContainsPinName";
        public const string PinNamesKey = "PinNames";
        public const string PinsKey = "Pins";
        public const string SessionsKey = "Sessions";
        public const string DriverConfigurationsKey = "DriverConfigurations";
        public const string DriverConfigurationJsonKey = "DriverConfigurationsJson"; // Currently, the only instrument that exports this object is the NI-RFSG
        public const string DriverFormatVersionKey = "DriverFormatVersion"; // Format version of the driver configuration json
        /// <summary>
        /// Pairs with DriverFormatVersionKey, giving the oldest driver configuration format named
        /// as compatible beside the format actually written.
        /// </summary>
        public const string DriverOldestCompatibleFormatVersionKey = "DriverOldestCompatibleFormatVersion";

        // Scope Measurements
        public const string ScopeMeasurementSettingsKey = "MeasurementSettings";
        /// <summary>
        /// The FFT and math channel lists use the prefixed keys below for each of their entries.
        /// </summary>
        public const string ScopeMeasurementsKey = "Measurements";
        public const string ScopeFFTChannelsKey = "FFTChannels";
        public const string ScopeMathChannelsKey = "MathChannels";

        /// <summary>
        /// The texts "Name", "Source" and "VoltsPerDivision" recur across FFT, math, measurement
        /// and driver attribute keys. They stay distinct only because each sits inside its own
        /// object, so the value alone cannot tell which kind of entry it belongs to.
        /// </summary>
        public const string FFTChannel_NameKey = "Name";
        public const string FFTChannel_SourceKey = "Source";
        public const string FFTChannel_WindowKey = "Window";
        public const string FFTChannel_AveragingKey = "Averaging";
        public const string FFTChannel_NumberOfAveragesKey = "NumberOfAverages";
        public const string FFTChannel_VoltsPerDivisionKey = "VoltsPerDivision";

        public const string MathChannel_NameKey = "Name";
        /// <summary>
        /// A math channel names two sources, A and B, and an Operation taken from the MathOperation
        /// values below.
        /// </summary>
        public const string MathChannel_SourceA = "SourceA";
        public const string MathChannel_SourceB = "SourceB";
        public const string MathChannel_OperationKey = "Operation";
        public const string MathChannel_VerticalPositionKey = "VerticalPosition";
        public const string MathChannel_VoltsPerDivision = "VoltsPerDivision";

        public const string Scope_Measurement_NameKey = "Name";
        public const string Scope_Measurement_SourceKey = "Source";
        /// <summary>
        /// Each source object lists names under "Names" and a type under "Type"; the type is one of
        /// the Scope_MeasurementSource values "Pin", "FFTChannel" or "MathChannel".
        /// </summary>
        public const string Scope_Measurement_OtherSourceKey = "OtherSource";
        public const string Scope_Measurement_SourceNamesKey = "Names";
        public const string Scope_Measurement_SourceTypeKey = "Type";

        /// <summary>
        /// The two custom gating positions go with the "Custom" gating value defined below.
        /// </summary>
        public const string Scope_MeasurementSettings_CustomGatingPosition1Key = "CustomGatingPosition1";
        public const string Scope_MeasurementSettings_CustomGatingPosition2Key = "CustomGatingPosition2";
        public const string Scope_MeasurementSettings_GatingKey = "Gating";
        public const string Scope_MeasurementSettings_HighLowMethodKey = "HighLowMethod";
        /// <summary>
        /// Reference levels have both a percentage triple and a volts triple. ReferenceLevelUnit,
        /// set to "Percentage" or "Volts", tells which triple applies.
        /// </summary>
        public const string Scope_MeasurementSettings_HighReferenceLevelPercentageKey = "HighReferenceLevelPercentage";
        public const string Scope_MeasurementSettings_MidReferenceLevelPercentageKey = "MidReferenceLevelPercentage";
        public const string Scope_MeasurementSettings_LowReferenceLevelPercentageKey = "LowReferenceLevelPercentage";
        public const string Scope_MeasurementSettings_HighReferenceLevelVoltsKey = "HighReferenceLevelVolts";
        public const string Scope_MeasurementSettings_MidReferenceLevelVoltsKey = "MidReferenceLevelVolts";
        public const string Scope_MeasurementSettings_LowReferenceLevelVoltsKey = "LowReferenceLevelVolts";
        public const string Scope_MeasurementSettings_ReferenceLevelUnitKey = "ReferenceLevelUnit";
        public const string Scope_MeasurementSettings_AcquisitionModeKey = "AcquisitionMode";
        public const string Scope_MeasurementSettings_FFTUnitsKey = "FFTUnits";

        public const string Scope_MeasurementSource_PinType = "Pin";
        public const string Scope_MeasurementSource_FFTChannelType = "FFTChannel";
        public const string Scope_MeasurementSource_MathChannelType = "MathChannel";

        // Constants with properly prefixed enums
        public const string FFTWindow_Rectangular = "Rectangular";
        /// <summary>
        /// Window names are exact stored spellings, so "BlackmanHarris", "FourTermBHarris" and
        /// "SevenTermBHarris" are three distinct values.
        /// </summary>
        public const string FFTWindow_Hanning = "Hanning";
        public const string FFTWindow_Hamming = "Hamming";
        public const string FFTWindow_BlackmanHarris = "BlackmanHarris";
        public const string FFTWindow_ExactBlackman = "ExactBlackman";
        public const string FFTWindow_Blackman = "Blackman";
        public const string FFTWindow_FlatTop = "FlatTop";
        public const string FFTWindow_FourTermBHarris = "FourTermBHarris";
        public const string FFTWindow_SevenTermBHarris = "SevenTermBHarris";
        public const string FFTWindow_LowSidelobe = "LowSidelobe";

        public const string FFTAveraging_ModeDisabled = "Disabled";
        public const string FFTAveraging_ModeMax = "Max";
        public const string FFTAveraging_ModeRMS = "RMS";

        /// <summary>
        /// These operation strings are the values stored under MathChannel_OperationKey.
        /// </summary>
        public const string MathOperation_Addition = "Addition";
        public const string MathOperation_Subtraction = "Subtraction";
        public const string MathOperation_Multiplication = "Multiplication";
        public const string MathOperation_Division = "Division";
        public const string MathOperation_AdditionOverTwo = "AdditionOverTwo";
        public const string MathOperation_SubtractionOverTwo = "SubtractionOverTwo";

        /// <summary>
        /// These gating values are stored under Scope_MeasurementSettings_GatingKey.
        /// </summary>
        public const string MeasurementSettings_GatingScreen = "Screen";
        public const string MeasurementSettings_GatingRecord = "Record";
        public const string MeasurementSettings_GatingCustom = "Custom";

        public const string MeasurementSettings_HighLowMethodAutoSelect = "AutoSelect";
        public const string MeasurementSettings_HighLowMethodHistogram = "Histogram";
        public const string MeasurementSettings_HighLowMethodPeak = "Peak";

        public const string MeasurementSettings_ReferenceLevelUnitPercentage = "Percentage";
        public const string MeasurementSettings_ReferenceLevelUnitVolts = "Volts";

        public const string MeasurementSettings_AcquisitionMode_Sample = "Sample";
        public const string MeasurementSettings_AcquisitionMode_PeakDetect = "PeakDetect";
        public const string MeasurementSettings_AcquisitionMode_Average = "Average";

        public const string MeasurementSettings_FFTUnits_VoltsRMS = "VoltsRMS";
        public const string MeasurementSettings_FFTUnits_DbV = "DbV";
        public const string MeasurementSettings_FFTUnits_DbmV = "DbmV";
        public const string MeasurementSettings_FFTUnits_Dbm = "Dbm";
        /// <summary>
        /// The stored text is "DbFS", not "VoltsDbFS", so this constant's name and its value
        /// differ.
        /// </summary>
        public const string MeasurementSettings_FFTUnits_VoltsDbFS = "DbFS";
        public const string MeasurementSettings_FFTUnits_VoltsPerRootHertz = "VoltsPerRootHertz";
        public const string MeasurementSettings_FFTUnits_DbmPerHertz = "DbmPerHertz";

        // FGen
        public const string Fgen_ArbitraryWaveformsKey = "ArbitraryWaveforms";
        /// <summary>
        /// Each arbitrary waveform entry pairs a handle with a file name, a byte order and a file
        /// type.
        /// </summary>
        public const string Fgen_ArbitraryWaveform_HandleKey = "Handle";
        public const string Fgen_ArbitraryWaveform_FileNameKey = "FileName";
        public const string Fgen_ArbitraryWaveform_ByteOrderKey = "ByteOrder";
        public const string Fgen_ArbitraryWaveform_FileTypeKey = "FileType";

        #endregion
    }
}
