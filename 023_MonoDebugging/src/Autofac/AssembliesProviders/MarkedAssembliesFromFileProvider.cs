/*
 * Loads one assembly file and returns it in a one-element set only if it carries
 * DebuggerAssemblyAttribute. If it is unmarked, or if loading or reading its attributes fails, a
 * warning is logged and an empty set is returned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;

// ReSharper disable InconsistentLogPropertyNaming

namespace Mono.Debugging.Autofac.AssembliesProviders
{
    public class MarkedAssembliesFromFileProvider : MarkedAssembliesProviderBase
    {
        private readonly FileSystemPath myFilePath;

        /// <summary>
        /// The base keeps its default force-load value of true, but this class never reads it
        /// because it calls Assembly.LoadFrom directly.
        /// </summary>
        public MarkedAssembliesFromFileProvider([NotNull] FileSystemPath filePath, ILogger logger)
          : base(logger)
        {
            myFilePath = filePath;
        }

        public override ISet<Assembly> GetAssemblies()
        {
            return Logger.DoCalculation(
                operationName: "MarkedAssembliesFromFileProvider",
                description: $"Collecting marked debugger assemblies in file {myFilePath}",
                calculation: DoGetAssemblies
            );
        }

        private ISet<Assembly> DoGetAssemblies()
        {
            try
            {
                // The file is loaded into the runtime before the marker is checked, so an unmarked
                // file still ends up loaded.
                var assembly = Assembly.LoadFrom(myFilePath.FullPath);
                if (TryExtractMarkerAttribute(assembly, out _))
                {
                    return new HashSet<Assembly>
                    {
                        assembly
                    };
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            // Reached both for an unmarked assembly and after a logged load failure.
            Logger.Warn("No debugger assemblies found in {0} provider", nameof(MarkedAssembliesFromFileProvider));
            return EmptySet<Assembly>.Instance;
        }
    }
}
