using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.RF.Calibration;
using NationalInstruments.InstrumentFramework.RF.Deembedding;
using NationalInstruments.InstrumentFramework.RFSigGen;

namespace NationalInstruments.InstrumentFramework.NIRfsg
{
    /// <summary>
    /// Contains attributes that provide versioning information about the system, specific
    /// capabilities to help you configure your virtual signal generator, and information
    /// about a specific device.
    /// </summary>
    public interface IRfsgStaticCapabilities
    {
        /// <summary>
        /// Gets the revision of the driver.
        /// </summary>
        double DriverVersion { get; }

        /// <summary>
        /// Indicates the format version the driver supports.
        /// </summary>
        double FormatVersion { get; }

        /// <summary>
        /// Gets the type of the driver.
        /// </summary>
        string DriverType { get; }

        /// <summary>
        /// Indicates the name of the peripheral module.
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// Indicates the product ID of the peripheral module.
        /// </summary>
        string ProductID { get; }

        /// <summary>
        /// Indicates whether the simulation mode is supported.
        /// </summary>
        string SimulationSetup { get; }

        /// <summary>
        /// Indicates the local folder name of your custom bitfiles.
        /// </summary>
        string CustomBitfilesFolderName { get; }

        /// <summary>
        /// Gets the instance of <see cref="IRFCapabilities"/>.
        /// </summary>
        IRFCapabilities RFCapabilities { get; }

        /// <summary>
        /// Gets the instance of <see cref="IDeembeddingCapabilities"/>.
        /// </summary>
        IDeembeddingCapabilities DeembeddingCapabilities { get; }

        /// <summary>
        /// Gets the instance of <see cref="ITriggerCapabilities"/>.
        /// </summary>
        ITriggerCapabilities TriggerCapabilities { get; }

        /// <summary>
        /// Gets the instance of <see cref="ILOCapabilities"/>.
        /// </summary>
        ILOCapabilities LOCapabilities { get; }

        /// <summary>
        /// Gets the instance of <see cref="IArbCapabilities"/>.
        /// </summary>
        IArbCapabilities ArbCapabilities { get; }

        /// <summary>
        /// Gets the instance of <see cref="ISelfCalCapabilities"/>.
        /// </summary>
        ISelfCalCapabilities SelfCalCapabilities { get; }

        /// <summary>
        /// Indicates whether the virtual signal generator is experimental.
        /// </summary>
        bool IsExperimentalDevice { get; }

        /// <summary>
        /// Indicates the alias for the virtual signal generator.
        /// </summary>
        string ExpertName { get; }

        /// <summary>
        /// Indicates the computer registry location where the virtual signal generator session
        /// stores runtime data information.
        /// </summary>
        string RuntimeRegistryKeyLocation { get; }

        /// <summary>
        /// Indicates how you can use the virtual signal generator to produce an analog signal.
        /// </summary>

        IEnumerable<GenerationMode> GenerationModesSupported { get; }
    }
}
