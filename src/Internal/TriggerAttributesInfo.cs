/*
 * Declares start-trigger attribute metadata: four properties, each pairing a numeric attribute ID
 * with a static converter. Two converters map enums to integers, and two map terminal labels such
 * as "PFI 0" to RFSG terminal constants. The converters are static and initialized before any
 * instance reads them in its property initializers, even though they are declared after the
 * properties.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.RFSigGen;
using NationalInstruments.ModularInstruments.NIRfsg;

using static NationalInstruments.InstrumentFramework.RFSigGen.StartTriggerType;
using static NationalInstruments.ModularInstruments.NIRfsg.RfsgDigitalEdgeStartTriggerSource;
using static NationalInstruments.ModularInstruments.NIRfsg.RfsgStartTriggerExportedOutputTerminal;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
	internal sealed class TriggerAttributesInfo : ITriggerAttributesInfo
	{
		public IEnumAttributeInfo<StartTriggerType, int> StartTriggerTypeAttributeInfo { get; } = new EnumAttributeInfo<StartTriggerType, int>(StartTriggerTypeAttributeID, _startTriggerTypeConverter);
		private const int StartTriggerTypeAttributeID = 1250458;

		public IEnumAttributeInfo<string, string> StartTriggerDigitalEdgeSourceAttributeInfo { get; } = new EnumAttributeInfo<string, string>(StartTriggerDigitalEdgeSourceAttributeID, _startTriggerSourceConverter);
		private const int StartTriggerDigitalEdgeSourceAttributeID = 1150002;

		public IEnumAttributeInfo<TriggerEdge, int> StartTriggerDigitalEdgeEdgeAttributeInfo { get; } = new EnumAttributeInfo<TriggerEdge, int>(StartTriggerDigitalEdgeEdgeAttributeID, _triggerEdgeConverter);
		private const int StartTriggerDigitalEdgeEdgeAttributeID = 1250459;

		public IEnumAttributeInfo<string, string> StartTriggerExportOutputTerminalAttributeInfo { get; } = new EnumAttributeInfo<string, string>(StartTriggerExportOutputTerminalAttributeID, _startTriggerExportedOutputTerminalConverter);
		private const int StartTriggerExportOutputTerminalAttributeID = 1150003;

		private static readonly IDriverValueConverter<StartTriggerType, int> _startTriggerTypeConverter = DriverValueConverterFactory.Create<StartTriggerType, int>(new Dictionary<StartTriggerType, int>
		{
			{ None, 0 },
			{ DigitalEdge, 1 },
			{ SoftwareEdge, 2 }
		});

		/// <summary>
		/// Terminal names that both statically imported types, RfsgDigitalEdgeStartTriggerSource
		/// and RfsgStartTriggerExportedOutputTerminal, declare are written qualified, because an
		/// unqualified name found in two using static types is ambiguous. Names that only the
		/// source type supplies, such as Pfi2 and PxiTriggerLine7, stay unqualified. This list
		/// offers "PFI 2" and "PFI 3", while the export list below offers "PFI 4" and "PFI 5"
		/// instead.
		/// </summary>
		private static readonly IDriverValueConverter<string, string> _startTriggerSourceConverter = DriverValueConverterFactory.Create<string, string>(new Dictionary<string, string>
		{
			{ "PFI 0", RfsgDigitalEdgeStartTriggerSource.Pfi0 },
			{ "PFI 1", RfsgDigitalEdgeStartTriggerSource.Pfi1 },
			{ "PFI 2", Pfi2 },
			{ "PFI 3", Pfi3 },
			{ "PXI_Trig0", RfsgDigitalEdgeStartTriggerSource.PxiTriggerLine0 },
			{ "PXI_Trig1", RfsgDigitalEdgeStartTriggerSource.PxiTriggerLine1 },
			{ "PXI_Trig2", RfsgDigitalEdgeStartTriggerSource.PxiTriggerLine2 },
			{ "PXI_Trig3", RfsgDigitalEdgeStartTriggerSource.PxiTriggerLine3 },
			{ "PXI_Trig4", RfsgDigitalEdgeStartTriggerSource.PxiTriggerLine4 },
			{ "PXI_Trig5", RfsgDigitalEdgeStartTriggerSource.PxiTriggerLine5 },
			{ "PXI_Trig6", RfsgDigitalEdgeStartTriggerSource.PxiTriggerLine6 },
			{ "PXI_Trig7", PxiTriggerLine7 },
			{ "PXI Star", PxiStarLine },
			{ "PXIe DStar B", PXIeDStarB },
			{ "TRIG IN", TriggerInputTerminal }
		});

		/// <summary>
		/// TriggerEdge is not statically imported, so both members are written with their type;
		/// Rising maps to 0 and Falling to 1.
		/// </summary>
		private static readonly IDriverValueConverter<TriggerEdge, int> _triggerEdgeConverter = DriverValueConverterFactory.Create<TriggerEdge, int>(new Dictionary<TriggerEdge, int>
		{
			{ TriggerEdge.Rising, 0 },
			{ TriggerEdge.Falling, 1 }
		});

		/// <summary>
		/// Where the terminals overlap, the keys reuse the labels of the source converter, for
		/// example "PFI 0". Each key maps to the constant of the export type, so the two
		/// dictionaries cannot share entries. "Do not export" maps to DoNotExport, resolved through
		/// the RfsgStartTriggerExportedOutputTerminal import.
		/// </summary>
		private static readonly IDriverValueConverter<string, string> _startTriggerExportedOutputTerminalConverter = DriverValueConverterFactory.Create<string, string>(new Dictionary<string, string>
		{
			{ "Do not export", DoNotExport },
			{ "PFI 0", RfsgStartTriggerExportedOutputTerminal.Pfi0 },
			{ "PFI 1", RfsgStartTriggerExportedOutputTerminal.Pfi1 },
			{ "PFI 4", Pfi4 },
			{ "PFI 5", Pfi5 },
			{ "PXI_Trig0", RfsgStartTriggerExportedOutputTerminal.PxiTriggerLine0 },
			{ "PXI_Trig1", RfsgStartTriggerExportedOutputTerminal.PxiTriggerLine1 },
			{ "PXI_Trig2", RfsgStartTriggerExportedOutputTerminal.PxiTriggerLine2 },
			{ "PXI_Trig3", RfsgStartTriggerExportedOutputTerminal.PxiTriggerLine3 },
			{ "PXI_Trig4", RfsgStartTriggerExportedOutputTerminal.PxiTriggerLine4 },
			{ "PXI_Trig5", RfsgStartTriggerExportedOutputTerminal.PxiTriggerLine5 },
			{ "PXI_Trig6", RfsgStartTriggerExportedOutputTerminal.PxiTriggerLine6 },
			{ "PXIe DStar C", PXIeDStarC },
			{ "TRIG OUT", TriggerOutputTerminal }
		});
	}
}
