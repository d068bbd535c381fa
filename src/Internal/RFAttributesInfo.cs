/*
 * Declares fixed attribute metadata for an RF signal generator. Each public property pairs a
 * numeric attribute ID with, for enumerated settings, a static converter built from a dictionary
 * that maps framework-side values to the values the attribute takes. Plain AttributeInfo entries
 * carry only the ID, while EnumAttributeInfo entries also carry one of the converters declared
 * further down. The using static directives let the dictionaries name enum members and terminal
 * constants without their type; a member name shared by two imported types must still be written
 * with its type. The properties are get-only and the converters static readonly, so nothing is
 * reassigned after construction.
 */
using static NationalInstruments.InstrumentFramework.RFSigGen.GenerationMode;
using static NationalInstruments.InstrumentFramework.RFSigGen.PowerLevelType;
using static NationalInstruments.InstrumentFramework.RFSigGen.AutomaticThermalCorrection;
using static NationalInstruments.InstrumentFramework.RFSigGen.FrequencySettlingUnits;
using static NationalInstruments.InstrumentFramework.RFSigGen.AllowOutOfSpecificationUserSettings;
using static NationalInstruments.InstrumentFramework.RFSigGen.PulseModulationActiveLevel;
using static NationalInstruments.ModularInstruments.NIRfsg.RfsgPulseModulationSource;
using static NationalInstruments.ModularInstruments.NIRfsg.RfsgExportedPulseModulationEventOutputTerminal;
using static NationalInstruments.InstrumentFramework.RFSigGen.PulseModulationMode;
using static NationalInstruments.InstrumentFramework.RFSigGen.ExportedPulseModulationEventActiveLevel;
using static NationalInstruments.ModularInstruments.NIRfsg.RfsgFrequencyReferenceSource;
using static NationalInstruments.ModularInstruments.NIRfsg.RfsgFrequencyReferenceExportedOutputTerminal;

using NationalInstruments.InstrumentFramework.RFSigGen;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
	/// <summary>
	/// Instances hold only these get-only properties, and every converter is static, so all
	/// instances share the same converter objects.
	/// </summary>
	internal sealed class RFAttributesInfo : IRFAttributesInfo
	{
		/// <summary>
		/// Instance property initializers run before the constructor body. The ID constant declared
		/// just below is a compile-time value, so it can be used here before it appears in the
		/// text.
		/// </summary>
		public IAttributeInfo FrequencyAttributeInfo { get; } = new AttributeInfo(FrequencyAttributeID);
		private const int FrequencyAttributeID = 1250001;

		public IAttributeInfo PowerLevelAttributeInfo { get; } = new AttributeInfo(PowerLevelAttributeID);
		private const int PowerLevelAttributeID = 1250002;

		public IAttributeInfo OutputEnabledAttributeInfo { get; } = new AttributeInfo(OutputEnabledAttributeID);
		private const int OutputEnabledAttributeID = 1250004;

		public IAttributeInfo ExternalGainAttributeInfo { get; } = new AttributeInfo(ExternalGainAttributeID);
		private const int ExternalGainAttributeID = 1150085;

		public IAttributeInfo IQOutPortLevelAttributeInfo { get; } = new AttributeInfo(IQOutPortLevelAttributeID);
		private const int IQOutPortLevelAttributeID = 1150147;

		public IAttributeInfo IQOutPortCommonModeOffsetAttributeInfo { get; } = new AttributeInfo(IQOutPortCommonModeOffsetAttributeID);
		private const int IQOutPortCommonModeOffsetAttributeID = 1150148;

		public IAttributeInfo IQOutPortLoadImpedanceAttributeInfo { get; } = new AttributeInfo(IQOutPortLoadImpedanceAttributeID);
		private const int IQOutPortLoadImpedanceAttributeID = 1150163;


		/// <summary>
		/// This initializer reads a static converter declared much further down. Static fields are
		/// initialized before any instance is built, so the converter is already set when this line
		/// runs, whatever its position in the file.
		/// </summary>
		public IEnumAttributeInfo<GenerationMode, int> GenerationModeAttributeInfo { get; } = new EnumAttributeInfo<GenerationMode, int>(GenerationModeAttributeID, _generationModeToIntConverter);
		private const int GenerationModeAttributeID = 1150018;

		/// <summary>
		/// This converter maps string to string. A label such as "REF IN" is the dictionary key,
		/// and the RFSG constant ReferenceIn, imported from RfsgFrequencyReferenceSource, is its
		/// mapped value.
		/// </summary>
		public IEnumAttributeInfo<string, string> ReferenceClockSourceAttributeInfo { get; } = new EnumAttributeInfo<string, string>(ReferenceClockSourceAttributeID, _referenceClockSourceToStringConverter);
		private const int ReferenceClockSourceAttributeID = 1150001;

		public IAttributeInfo ReferenceClockRateAttributeInfo { get; } = new AttributeInfo(ReferenceClockRateAttributeID);
		private const int ReferenceClockRateAttributeID = 1250322;

		public IEnumAttributeInfo<string, string> ReferenceClockExportOutputTerminalAttributeInfo { get; } = new EnumAttributeInfo<string, string>(ReferenceClockExportOutputTerminalAttributeID, _referenceClockExportOutputTerminalConverter);
		private const int ReferenceClockExportOutputTerminalAttributeID = 1150053;

		public IEnumAttributeInfo<AllowOutOfSpecificationUserSettings, int> AllowOutOfSpecificationUserSettingsAttributeInfo { get; } = new EnumAttributeInfo<AllowOutOfSpecificationUserSettings, int>(AllowOutOfSpecificationUserSettingsAttributeID, _allowOutOfSpecificationUserSettingsToIntConverter);
		private const int AllowOutOfSpecificationUserSettingsAttributeID = 1150014;

		public IEnumAttributeInfo<PowerLevelType, int> PowerLevelTypeAttributeInfo { get; } = new EnumAttributeInfo<PowerLevelType, int>(PowerLevelTypeAttributeID, _powerLevelTypeToIntConverter);
		private const int PowerLevelTypeAttributeID = 1150043;

		public IAttributeInfo PeakEnvelopePowerAttributeInfo { get; } = new AttributeInfo(PeakEnvelopePowerAttributeID);
		private const int PeakEnvelopePowerAttributeID = 1150011;

		public IAttributeInfo AmplitudeSettlingAttributeInfo { get; } = new AttributeInfo(AmplitudeSettlingAttributeID);
		private const int AmplitudeSettlingAttributeID = 1150137;

		public IAttributeInfo PhaseOffsetAttributeInfo { get; } = new AttributeInfo(PhaseOffsetAttributeID);
		private const int PhaseOffsetAttributeID = 1150024;

		public IEnumAttributeInfo<FrequencySettlingUnits, int> FrequencySettlingUnitsAttributeInfo { get; } = new EnumAttributeInfo<FrequencySettlingUnits, int>(FrequencySettlingUnitsAttributeID, _frequencySettlingUnitsToIntConverter);
		private const int FrequencySettlingUnitsAttributeID = 1150082;

		public IAttributeInfo FrequencySettlingAttributeInfo { get; } = new AttributeInfo(FrequencySettlingAttributeID);
		private const int FrequencySettlingAttributeID = 1150083;

		public IAttributeInfo CorrectionTemperatureAttributeInfo { get; } = new AttributeInfo(CorrectionTemperatureAttributeID);
		private const int CorrectionTemperatureAttributeID = 1150104;

		public IEnumAttributeInfo<AutomaticThermalCorrection, int> AutomaticThermalCorrectionAttributeInfo { get; } = new EnumAttributeInfo<AutomaticThermalCorrection, int>(AutomaticThermalCorrectionAttributeID, _automaticThermalCorrectionToIntConverter);
		private const int AutomaticThermalCorrectionAttributeID = 1150008;

		public IAttributeInfo ThermalCorrectionHeadroomRangeAttributeInfo { get; } = new AttributeInfo(ThermalCorrectionHeadroomRangeAttributeID);
		private const int ThermalCorrectionHeadroomRangeAttributeID = 1150258;

		public IAttributeInfo ThermalCorrectionTemperatureResolutionAttributeInfo { get; } = new AttributeInfo(ThermalCorrectionTemperatureResolutionAttributeID);
		private const int ThermalCorrectionTemperatureResolutionAttributeID = 1150244;

		public IAttributeInfo PulseModulationEnabledAttributeInfo { get; } = new AttributeInfo(PulseModulationEnabledAttributeID);
		private const int PulseModulationEnabledAttributeID = 1250051;

		public IEnumAttributeInfo<PulseModulationActiveLevel, int> PulseModulationActiveLevelAttributeInfo { get; } = new EnumAttributeInfo<PulseModulationActiveLevel, int>(PulseModulationActiveLevelAttributeID, _pulseModulationActiveLevelToIntConverter);
		private const int PulseModulationActiveLevelAttributeID = 1150307;

		public IEnumAttributeInfo<PulseModulationMode, int> PulseModulationModeAttributeInfo { get; } = new EnumAttributeInfo<PulseModulationMode, int>(PulseModulationModeAttributeID, _pulseModulationModeToIntConverter);
		private const int PulseModulationModeAttributeID = 1150190;

		public IEnumAttributeInfo<ExportedPulseModulationEventActiveLevel, int> ExportedPulseModulationEventActiveLevelAttributeInfo { get; } = new EnumAttributeInfo<ExportedPulseModulationEventActiveLevel, int>(ExportedPulseModulationEventActiveLevelAttributeID, _exportedPulseModulationEventActiveLevelToIntConverter);
		private const int ExportedPulseModulationEventActiveLevelAttributeID = 1150310;

		/// <summary>
		/// Pulse source and the exported pulse terminal are string-valued, so they use
		/// string-to-string converters rather than the enum-to-int ones.
		/// </summary>
		public IEnumAttributeInfo<string, string> PulseModulationSourceAttributeInfo { get; } = new EnumAttributeInfo<string, string>(PulseModulationSourceAttributeID, _pulseModulationSourceConverter);
		private const int PulseModulationSourceAttributeID = 1150308;

		public IEnumAttributeInfo<string, string> ExportedPulseModulationEventOutputTerminalAttributeInfo { get; } = new EnumAttributeInfo<string, string>(ExportedPulseModulationEventOutputTerminalAttributeID, _exportedPulseModulationEventOutputTerminalConverter);
		private const int ExportedPulseModulationEventOutputTerminalAttributeID = 1150309;

		public IEnumAttributeInfo<string, string> SelectedPathAttributeInfo { get; } = new EnumAttributeInfo<string, string>(SelectedPathAttributeID, _selectedPathConverter);
		private const int SelectedPathAttributeID = 1150311;

		/// <summary>
		/// Dictionary collection initializers call Add for each entry. A duplicate key in any of
		/// these dictionaries would throw while the static fields initialize, and the type would
		/// then fail with a TypeInitializationException on first use.
		/// </summary>
		private static readonly IDriverValueConverter<GenerationMode, int> _generationModeToIntConverter = DriverValueConverterFactory.Create<GenerationMode, int>(new Dictionary<GenerationMode, int>
		{
			{ CW, 1000 },
			{ ArbWaveform, 1001 },
			{ Script, 1002 }
		});

		/// <summary>
		/// Each label maps to the reference source constant of the same terminal; for example
		/// "PXI_CLK" maps to PxiClock and "REF IN2" to ReferenceIn2.
		/// </summary>
		private static readonly IDriverValueConverter<string, string> _referenceClockSourceToStringConverter = DriverValueConverterFactory.Create<string, string>(new Dictionary<string, string>
		{
			{ "Onboard clock", OnboardClock },
			{ "REF IN", ReferenceIn },
			{ "PXI_CLK", PxiClock },
			{ "CLK IN", ClockIn },
			{ "REF IN2", ReferenceIn2 },
			{ "PXI_ClkMaster", PxiClockMaster }
		});

		/// <summary>
		/// "Do not export" is an ordinary key like the terminal names, so turning the export off
		/// uses the same lookup as choosing a terminal.
		/// </summary>
		private static readonly IDriverValueConverter<string, string> _referenceClockExportOutputTerminalConverter = DriverValueConverterFactory.Create<string, string>(new Dictionary<string, string>
		{
			{ "Do not export", DoNotExport },
			{ "CLK OUT", ClockOut },
			{ "REF OUT", ReferenceOut },
			{ "REF OUT2", ReferenceOut2 }
		});

		/// <summary>
		/// This has the same 0/1 shape as the thermal correction converter, but the two
		/// dictionaries are separate objects and must be edited separately.
		/// </summary>
		private static readonly IDriverValueConverter<AllowOutOfSpecificationUserSettings, int> _allowOutOfSpecificationUserSettingsToIntConverter = DriverValueConverterFactory.Create<AllowOutOfSpecificationUserSettings, int>(new Dictionary<AllowOutOfSpecificationUserSettings, int>
		{
			{ Disallow, 0 },
			{ Allow, 1 }
		});

		/// <summary>
		/// Average maps to 7000 and Peak to 7001.
		/// </summary>
		private static readonly IDriverValueConverter<PowerLevelType, int> _powerLevelTypeToIntConverter = DriverValueConverterFactory.Create<PowerLevelType, int>(new Dictionary<PowerLevelType, int>
		{
			{ Average, 7000 },
			{ Peak, 7001 }
		});

		/// <summary>
		/// The entries are listed in descending order of their integers, but dictionary lookup does
		/// not depend on that order; PhaseSettled still maps to 12001.
		/// </summary>
		private static readonly IDriverValueConverter<FrequencySettlingUnits, int> _frequencySettlingUnitsToIntConverter = DriverValueConverterFactory.Create<FrequencySettlingUnits, int>(new Dictionary<FrequencySettlingUnits, int>
		{
			{ PhaseAndAmplitudeSettled, 12002 },
			{ PhaseSettled, 12001 },
			{ Unsettled, 12000 }
		});

		/// <summary>
		/// Disable is qualified because the statically imported
		/// RfsgExportedPulseModulationEventOutputTerminal also declares a Disable, which is used
		/// qualified by the exported pulse event terminal converter. Without the qualifier the
		/// unqualified name would be ambiguous and fail to compile.
		/// </summary>
		private static readonly IDriverValueConverter<AutomaticThermalCorrection, int> _automaticThermalCorrectionToIntConverter = DriverValueConverterFactory.Create<AutomaticThermalCorrection, int>(new Dictionary<AutomaticThermalCorrection, int>
		{
			{ AutomaticThermalCorrection.Disable, 0 },
			{ Enable, 1 }
		});

		/// <summary>
		/// Both members are qualified because ExportedPulseModulationEventActiveLevel, also
		/// imported statically, declares ActiveHigh and ActiveLow too. The two enums map to the
		/// same 9000 and 9001, but each attribute has its own converter.
		/// </summary>
		private static readonly IDriverValueConverter<PulseModulationActiveLevel, int> _pulseModulationActiveLevelToIntConverter = DriverValueConverterFactory.Create<PulseModulationActiveLevel, int>(new Dictionary<PulseModulationActiveLevel, int>
		{
			{ PulseModulationActiveLevel.ActiveHigh, 9000 },
			{ PulseModulationActiveLevel.ActiveLow, 9001 }
		});

		/// <summary>
		/// The members are qualified for the same ambiguity with PulseModulationActiveLevel.
		/// </summary>
		private static readonly IDriverValueConverter<ExportedPulseModulationEventActiveLevel, int> _exportedPulseModulationEventActiveLevelToIntConverter = DriverValueConverterFactory.Create<ExportedPulseModulationEventActiveLevel, int>(new Dictionary<ExportedPulseModulationEventActiveLevel, int>
		{
			{ ExportedPulseModulationEventActiveLevel.ActiveHigh, 9000 },
			{ ExportedPulseModulationEventActiveLevel.ActiveLow, 9001 }
		});

		/// <summary>
		/// The three modes map to consecutive integers, 20001 to 20003; a PulseModulationMode
		/// member not listed here has no entry in this converter.
		/// </summary>
		private static readonly IDriverValueConverter<PulseModulationMode, int> _pulseModulationModeToIntConverter = DriverValueConverterFactory.Create<PulseModulationMode, int>(new Dictionary<PulseModulationMode, int>
		{
			{ PulseModulationMode.Standard, 20001 },
			{ ListMode, 20002 },
			{ Free, 20003 }
		});

		/// <summary>
		/// Each key maps to the RFSG pulse modulation source constant with the same stem; for
		/// example "marker2" maps to Marker2. The default string comparer of Dictionary is
		/// case-sensitive, so the lowercase spelling of the marker keys matters: "Marker2" would
		/// not match.
		/// </summary>
		private static readonly IDriverValueConverter<string, string> _pulseModulationSourceConverter = DriverValueConverterFactory.Create<string, string>(new Dictionary<string, string>
		{
			{ "PulseIn", PulseIn },
			{ "marker0", Marker0 },
			{ "marker1", Marker1 },
			{ "marker2", Marker2 },
			{ "marker3", Marker3 }
		});

		/// <summary>
		/// The Disable constant is fully qualified here and paired with "Do not export", the same
		/// label that the reference clock export converter uses for turning its export off.
		/// </summary>
		private static readonly IDriverValueConverter<string, string> _exportedPulseModulationEventOutputTerminalConverter = DriverValueConverterFactory.Create<string, string>(new Dictionary<string, string>
		{
			{ "Do not export", NationalInstruments.ModularInstruments.NIRfsg.RfsgExportedPulseModulationEventOutputTerminal.Disable },
			{ "PulseOut", PulseOut }
		});

		private static readonly IDriverValueConverter<string, string> _selectedPathConverter = DriverValueConverterFactory.Create<string, string>(new Dictionary<string, string>
		{
		});
	}
}
