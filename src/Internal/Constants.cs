using NationalInstruments.InstrumentFramework.Resources;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.NIRfsg.Internal
{
    internal static class Constants
    {
        public const string NativeRfsgDriverDll = "niRFSG_64.dll";

        public const double RequiredFormatVersion = 1.0;

        public const string RequiredDriverType = "NI-RFSG";

        public const string PackageManagerName = "ni-rfsg-runtime-core";

        public const string JsonKeyPropertyDelimiter = ".";

        /// <summary>
        /// Pairs the demo product id with a display name made from the localized "simulated"
        /// prefix, so the name follows the UI language.
        /// </summary>
        public static Tuple<ulong, string> DeviceNameForDemoModeProductId => Tuple.Create(DefaultProductIdForDemoMode, Strings.Simulated + "RFSG");

        public const ulong DefaultProductIdForDemoMode = 31121;

        public const string ConfigurationFileExtension = ".nirfsgconfig";

        /// <summary>
        /// Empty channel name means attributes are addressed at session level rather than a named
        /// channel.
        /// </summary>
        public const string ChannelName = "";

        /// <summary>
        /// Gets the driver error codes to be suppressed
        /// </summary>
        public static IEnumerable<int> DriverErrorCodesToBeSuppressedAndRequiresMonitorModeChange => new List<int>
        {
            -1073807346,
            -1074097791,
            -1074097811,
            -1074097834,
            -1074097835,
            -1074118610,
            -1074118639,
            -1074130544,
            -1074134944,
            -1074107078,
            -1074118628
        };

        /// <summary>
        /// Both views currently return the same list, so every suppressed error also triggers a
        /// monitor mode change; splitting them means editing the shared list.
        /// </summary>
        public static IEnumerable<int> DriverErrorCodesToBeSuppressed => DriverErrorCodesToBeSuppressedAndRequiresMonitorModeChange;

        public static IEnumerable<int> DriverErrorCodesRequiringMonitorModeChange => DriverErrorCodesToBeSuppressedAndRequiresMonitorModeChange;

        /// <summary>
        /// The learn-more text shown in place of the driver's message for errors raised because
        /// another program holds the device.
        /// </summary>
        public const string DeviceInUseByAnotherProgramLearnMoreText =
            "<p>Another program is using this device. Close that program's session, or monitor or take control of it from the debug controls.</p>";

        /// <summary>
        /// Gets the driver error codes whose message is replaced by learn-more text: the codes
        /// that also require a monitor mode change.
        /// </summary>
        public static IReadOnlyDictionary<int, string> DriverErrorCodesToBeOverridden { get; } =
            DriverErrorCodesRequiringMonitorModeChange.ToDictionary(errorCode => errorCode, _ => DeviceInUseByAnotherProgramLearnMoreText);

        /// <summary>
        /// Sets give constant-time membership checks when classifying a device by product id.
        /// </summary>
        public static ISet<ulong> BasebandProductIdentifiers { get; } = new HashSet<ulong>
        {
            30754
        };

        public static ISet<ulong> UpDownConverterProductIdentifiers { get; } = new HashSet<ulong>
        {
            31287,
            31232,
            31397
        };
    }
}
