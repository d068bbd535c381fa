// Stand-in for the host framework's RF signal generator layer (RFSigGen, RF, RF.Calibration,
// RF.Deembedding, RF.Attributes): the operations and capability interfaces the host calls a
// driver plug-in through, the attribute-info interfaces and the model enums.
using System;
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RF.Calibration;
using NationalInstruments.InstrumentFramework.RF.Deembedding;

namespace NationalInstruments.InstrumentFramework.RFSigGen
{
    public interface IDriverOperations
    {
        IDeviceManager DeviceManager { get; }

        ISessionParameters SessionParameters { get; }

        MonitorMode MonitorMode { get; }

        DebugStatus DebugStatus { get; }

        bool HasActiveHardwareSessions { get; }

        void ExportConfiguration(string taskName, out string configuration, out string configurationFormat);

        void ExportConfigurationFile(string path, string filePrefix);

        void ImportConfiguration(string configuration);

        void ValidateConfiguration();

        void Start();

        void Abort();

        void Stop();

        void Reset();

        void Close();

        void CreateSessionForSource(SourceIdentificationInformation sourceIdInfo, SessionType preferredSessionType);

        void CloseSession(SourceIdentificationInformation sourceIdInfo);

        void CloseHardwareSessions();

        GenerationStatus QueryGenerationStatus(SourceIdentificationInformation sourceIdInfo);

        void ForceTrigger(SourceIdentificationInformation sourceIdInfo, SoftwareTriggerType softwareTriggerType);

        void OnDeviceRenameOrRelink(string oldDeviceName, string newDeviceName);

        void OnOutputDisabled(string source);

        void AddNewWaveform(string source, string waveformName, string filePath);

        bool TryClearWaveform(string source, string waveformName);

        string GetSelectedWaveformOrEmpty(string source);

        void SetSelectedWaveform(string source, string selectedWaveform);

        string GetFilePathOrEmpty(string source, string waveformName);

        IEnumerable<string> GetWaveformNames(string source);

        IEnumerable<double> GetWaveformBurstStartLocations(IChannelParameters channelParameters, string selectedWaveform);

        IEnumerable<double> GetWaveformBurstStopLocations(IChannelParameters channelParameters, string selectedWaveform);

        void SetMarkerEventLocations(string source, string waveformName, IEnumerable<double> locations, int markerIndex);

        IEnumerable<double> GetMarkerEventLocations(IChannelParameters channelParameters, string waveformName, int markerIndex);

        void SelfCalibrate(string source, SelfCalStepsToOmitParameters selfCalStepsToOmitParameters);

        void SelfCalibrateRange(string source, SelfCalStepsToOmitParameters selfCalStepsToOmitParameters, SelfCalRangeParameters selfCalRangeParameters);

        void ResetAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier);

        void GetAttributeUserAuthored(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out bool userAuthored);

        void GetDesiredDoubleAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out double value);

        void GetDoubleAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out double value);

        void GetDesiredBooleanAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out bool value);

        void GetBooleanAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out bool value);

        void GetDesiredIntegerAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out int value);

        void GetIntegerAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out int value);

        void GetDesiredLongAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out long value);

        void GetLongAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out long value);

        void GetDesiredStringAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out string value);

        void GetStringAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, out string value);

        void SetDoubleAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, double value);

        void SetBooleanAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, bool value);

        void SetIntegerAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, int value);

        void SetLongAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, long value);

        void SetStringAttribute(IChannelParameters channelParameters, int attributeId, string contextSpecifier, string value);

        void GetAvailablePorts(string source, bool queryDesired, out string[] availablePorts);

        void GetAvailablePaths(string source, bool queryDesired, out string[] availablePaths);

        void GetSelectedPort(string source, bool queryDesired, out string portName);

        void SetSelectedPort(string source, string portName);

        void LoadDeembeddingTableFromFile(DeembeddingParameters deembeddingParameters, string source);

        void ConfigureDeembeddingInterpolation(DeembeddingParameters deembeddingParameters, string source);

        string GetDeembeddingSelectedTable(string source, string port, bool queryDesired);

        void SetDeembeddingSelectedTable(string source, string port, string selectedTable);

        DeembeddingType GetDeembeddingType(string source, string port, bool queryDesired);

        void SetDeembeddingType(string source, string port, DeembeddingType deembeddingType);

        IEnumerable<string> GetDeembeddingTableNames(string source, string port, bool queryDesired);

        void ConfigureMonitorMode(MonitorMode newMonitorMode, IEnumerable<string> activeSources);

        void QueryMonitorMode(ref MonitorMode newMonitorMode, out DebugStatus newDebugStatus);

        MonitorModeExceptionFlags GetFlagsForMonitorModeException(Exception e);

        bool TryRequestDebuggingPrivilege(MonitorMode debugPrivilege);

        bool DeviceStateChanged();

        bool QueryChannelEnabled(string sourceName);

        bool ShouldStartAfterMonitorModeChange(IEnumerable<string> activeSources);

        bool HasActiveSessions(IEnumerable<string> activeSources);
    }

    public interface IDeviceCapabilities : InstrumentFramework.IDeviceCapabilities
    {
        string ModelName { get; }

        string CustomBitfilesFolderName { get; }

        string SimulationSetup { get; }

        IEnumerable<GenerationMode> GenerationModesSupported { get; }

        IAllAttributesInfo AllAttributesInfo { get; }

        IRFCapabilities RFCapabilities { get; }

        IDeembeddingCapabilities DeembeddingCapabilities { get; }

        ITriggerCapabilities TriggerCapabilities { get; }

        ILOCapabilities LOCapabilities { get; }

        IArbCapabilities ArbCapabilities { get; }

        ISelfCalCapabilities SelfCalCapabilities { get; }
    }

    public interface IRFCapabilities
    {
        bool PowerLevelSupported { get; }

        IEnumerable<PowerLevelType> SupportedPowerLevelTypes { get; }

        bool PulseModulationSupported { get; }
    }

    public interface ITriggerCapabilities
    {
        bool StartTriggerSupported { get; }
    }

    public interface ILOCapabilities
    {
        bool LOConfigurationSupported { get; }

        IEnumerable<string> AvailableLOChannels { get; }
    }

    public interface IArbCapabilities
    {
        bool WaveformPaprSupported { get; }
    }

    public interface IAllAttributesInfo
    {
        IRFAttributesInfo RFAttributesInfo { get; }

        ITriggerAttributesInfo TriggerAttributesInfo { get; }

        IArbGenModeAttributesInfo ArbGenModeAttributesInfo { get; }

        IArbAttributesInfo ArbAttributesInfo { get; }

        IWaveformAttributesInfo WaveformAttributesInfo { get; }

        IMarkerAttributesInfo MarkerAttributesInfo { get; }

        ILOAttributesInfo LOAttributesInfo { get; }
    }

    public interface IAttributeInfo
    {
        int AttributeId { get; }
    }

    public interface IEnumAttributeInfo<TModelType, TDriverType> : IAttributeInfo
    {
        IDriverValueConverter<TModelType, TDriverType> ModelToDriverValueConverter { get; }
    }

    public interface IWaveformAttributeInfo
    {
        int GlobalContextAttributeId { get; }

        int WaveformContextAttributeId { get; }
    }

    public interface IRFAttributesInfo
    {
        IAttributeInfo FrequencyAttributeInfo { get; }

        IAttributeInfo PowerLevelAttributeInfo { get; }

        IAttributeInfo OutputEnabledAttributeInfo { get; }

        IEnumAttributeInfo<GenerationMode, int> GenerationModeAttributeInfo { get; }

        IEnumAttributeInfo<PowerLevelType, int> PowerLevelTypeAttributeInfo { get; }

        IEnumAttributeInfo<string, string> ReferenceClockSourceAttributeInfo { get; }

        IEnumAttributeInfo<string, string> SelectedPathAttributeInfo { get; }
    }

    public interface ITriggerAttributesInfo
    {
        IEnumAttributeInfo<string, string> StartTriggerDigitalEdgeSourceAttributeInfo { get; }
    }

    public interface IArbGenModeAttributesInfo
    {
        IAttributeInfo WaveformRepeatCountAttributeInfo { get; }
    }

    public interface IArbAttributesInfo
    {
        IEnumAttributeInfo<Units, int> OffsetUnitsAttributeInfo { get; }
    }

    public interface IWaveformAttributesInfo
    {
        IWaveformAttributeInfo IQRateAttributeInfo { get; }

        IEnumAttributeInfo<WaveformBlanking, int> BlankingAttributeInfo { get; }
    }

    public interface IMarkerAttributesInfo
    {
        IEnumAttributeInfo<string, string> ExportMarkerEventOutputTerminalAttributeInfo { get; }
    }

    public interface ILOAttributesInfo
    {
        IEnumAttributeInfo<string, string> LOSourceAttributeInfo { get; }

        IEnumAttributeInfo<FrequencyOffsetMode, int> UpconverterFrequencyOffsetModeAttributeInfo { get; }
    }

    public enum GenerationMode { CW, ArbWaveform, Script }

    public enum PowerLevelType { Average, Peak }

    public enum AutomaticThermalCorrection { Disable, Enable }

    public enum FrequencySettlingUnits { Unsettled, PhaseSettled, PhaseAndAmplitudeSettled }

    public enum AllowOutOfSpecificationUserSettings { Disallow, Allow }

    public enum PulseModulationActiveLevel { ActiveHigh, ActiveLow }

    public enum PulseModulationMode { Standard, ListMode, Free }

    public enum ExportedPulseModulationEventActiveLevel { ActiveHigh, ActiveLow }

    public enum StartTriggerType { None, DigitalEdge, SoftwareEdge }

    public enum TriggerEdge { Rising, Falling }

    public enum OverflowErrorReporting { Warning, Disabled }

    public enum Units { Percent, Volts, Seconds, Samples }

    public enum MarkerEventToggleInitialState { Low, High }

    public enum MarkerEventOutputBehavior { Pulse, Toggle }

    public enum WaveformBlanking { Disabled, Enabled }

    public enum FrequencyOffsetMode { Auto, Manual, ManualPositive5001Hz }

    public enum RFInLOExportEnabled { Invalid, False, True }

    public enum LOPllFractionalModeEnabled { False, True }

    public enum LOOutExportConfigureFromRfsa { False, True }

    public enum LoopBandwidth { Auto, Wide, Narrow }

    public enum GenerationStatus { NotGenerating, Generating }

    public enum SoftwareTriggerType { Start, Script0, Script1, Script2, Script3 }

    /// <summary>
    /// Waveform names: an empty name is unnamed, the placeholder names no selection, and a named
    /// waveform's attributes live in its own context.
    /// </summary>
    public static class WaveformConfigurationUtility
    {
        public const string NoWaveformSelected = "<No waveform selected>";

        public static bool IsUnnamedWaveform(string waveformName) => string.IsNullOrEmpty(waveformName);

        public static bool IsNoWaveformSelected(string waveformName) => waveformName == NoWaveformSelected;

        public static string GetContext(string waveformName) => "waveform::" + waveformName;
    }
}

namespace NationalInstruments.InstrumentFramework.RF
{
    public static class PortConfiguration
    {
        public static bool IsPortValid(string port) => !string.IsNullOrWhiteSpace(port);
    }
}

namespace NationalInstruments.InstrumentFramework.RF.Attributes
{
    public static class BitfileAttribute
    {
        /// <summary>
        /// The preference that holds the custom bitfile chosen for a model.
        /// </summary>
        public static string GetPreferenceName(string modelName) => "CustomBitfile." + modelName;
    }
}

namespace NationalInstruments.InstrumentFramework.RF.Calibration
{
    public interface ISelfCalCapabilities
    {
        string SelfCalDurationMessage { get; }

        ISelfCalStepsToOmitCapabilities SelfCalStepsToOmitCapabilities { get; }
    }

    public interface ISelfCalStepsToOmitCapabilities
    {
        bool LOSelfCalSupported { get; }
    }

    public sealed class SelfCalStepsToOmitParameters
    {
        public bool LOSelfCalSupported { get; set; }

        public bool PowerLevelAccuracy { get; set; }

        public bool ResidualLOPower { get; set; }

        public bool ImageSuppression { get; set; }

        public bool SynthesizerAlignment { get; set; }
    }

    public sealed class SelfCalRangeParameters
    {
        public double MinimumFrequency { get; set; }

        public double MaximumFrequency { get; set; }

        public double MinimumPowerLevel { get; set; }

        public double MaximumPowerLevel { get; set; }
    }
}

namespace NationalInstruments.InstrumentFramework.RF.Deembedding
{
    public interface IDeembeddingCapabilities
    {
        bool DeembeddingSupported { get; }
    }

    public enum DeembeddingType { None, CustomTable, Measured }

    public enum InterpolationType { Nearest, Linear, Spline }

    public enum LinearInterpolationFormat { MagnitudeInDb, MagnitudeInVoltsRms, MagnitudeInWatts }

    public enum SParameterOrientation { TestPortModule1, TestPortModule2 }

    public sealed class DeembeddingParameters
    {
        public string Port { get; set; }

        public string TableName { get; set; }

        public string S2pFilePath { get; set; }

        public SParameterOrientation SParameterOrientation { get; set; }

        public InterpolationType InterpolationType { get; set; }

        public LinearInterpolationFormat LinearInterpolationFormat { get; set; }
    }
}
