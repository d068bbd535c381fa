// Stand-in for the host framework's plug-in loading: how the host finds a driver's factory, its
// exception translator and its error-information providers in the plug-in assembly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NationalInstruments.FeatureToggles;
using NationalInstruments.InstrumentFramework.MICapabilities.Common.Internal;
using NationalInstruments.InstrumentFramework.RF.Resources.Internal;

namespace NationalInstruments.InstrumentFramework
{
    public static class DriverPluginLoader
    {
        /// <summary>
        /// Creates the factory exported from the assembly.
        /// </summary>
        public static BaseDriverFactory LoadDriverFactory(Assembly assembly, out ExportDriverFactoryAttribute export)
        {
            var factoryType = assembly.GetTypes().Single(type => type.GetCustomAttribute<ExportDriverFactoryAttribute>() != null);
            export = factoryType.GetCustomAttribute<ExportDriverFactoryAttribute>();
            return (BaseDriverFactory)Activator.CreateInstance(factoryType);
        }

        /// <summary>
        /// The export's minimum version, or the value of the first replacement whose toggle is on.
        /// </summary>
        public static string GetMinimumVersion(Type factoryType)
        {
            var replacement = factoryType.GetCustomAttributes<FeatureToggleReplacesExportValueAttribute>()
                .FirstOrDefault(attribute => attribute.Member == ExportAttributeMember.MinimumVersion && FeatureToggleService.IsEnabled(attribute.FeatureToggle));
            return replacement?.Value ?? factoryType.GetCustomAttribute<ExportDriverFactoryAttribute>().MinimumVersion;
        }

        public static BaseDriverExceptionTranslator LoadExceptionTranslator(Assembly assembly)
        {
            var translatorType = assembly.GetTypes().Single(type => !type.IsAbstract && typeof(BaseDriverExceptionTranslator).IsAssignableFrom(type));
            return (BaseDriverExceptionTranslator)Activator.CreateInstance(translatorType, nonPublic: true);
        }

        public static IEnumerable<IErrorInformationProvider> LoadErrorInformationProviders(Assembly assembly, string driverName)
        {
            return assembly.GetTypes()
                .Where(type => type.GetCustomAttributes<ExportDriverSpecificErrorInformationProviderAttribute>().Any(export => export.DriverName == driverName))
                .Select(type => (IErrorInformationProvider)Activator.CreateInstance(type, nonPublic: true))
                .ToList();
        }
    }
}
