/*
 * Finds the assemblies in one directory that carry DebuggerAssemblyAttribute and loads them.
 * GetAssemblies first asks GetRootAssemblies for candidate paths: each *.dll in the directory is
 * read through a metadata loader, which is also given the main directory, and the file is kept if
 * its attribute type names include the marker's full name. The kept paths are then loaded through
 * AssemblyLoadUtils with the force-load flag. Any file that fails to read or load is logged and
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac.AssembliesProviders.Utils;

// ReSharper disable InconsistentLogPropertyNaming

namespace Mono.Debugging.Autofac.AssembliesProviders
{
    public class MarkedAssembliesFromDirectoryProvider : MarkedAssembliesProviderBase
    {
        private readonly FileSystemPath myDirectoryPath;
        private readonly FileSystemPath myMainDirectoryPath;
        /// <summary>
        /// Passed both to the base and to AssemblyLoadUtils. When it is false, a file of the same
        /// name beside the executing assembly is loaded in place of the one found here.
        /// </summary>
        private readonly bool myForceLoad;

        public MarkedAssembliesFromDirectoryProvider([NotNull] FileSystemPath directoryPath,[NotNull] FileSystemPath mainDirectoryPath, bool forceLoad, ILogger logger)
          : base(logger, forceLoad)
        {
            myDirectoryPath = directoryPath;
            myMainDirectoryPath = mainDirectoryPath;
            myForceLoad = forceLoad;
        }

        public override ISet<Assembly> GetAssemblies()
        {
            return Logger.DoCalculation(
                operationName: "MarkedAssembliesFromDirectoryProvider",
                description: $"Collecting marked debugger assemblies in directory {myDirectoryPath}",
                calculation: () =>
                {
                    var paths = GetRootAssemblies();
                    var result = new HashSet<Assembly>();
                    foreach (var path in paths)
                    {
                        try
                        {
                            // A failure here drops only this one assembly, and the remaining paths
                            // are still loaded.
                            result.Add(AssemblyLoadUtils.LoadAssembly(path, myForceLoad));
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                        }
                    }
                    return result;
                });
        }

        private ISet<FileSystemPath> GetRootAssemblies()
        {
            // A missing directory yields an empty set, so GetAssemblies returns no assemblies.
            if (!myDirectoryPath.ExistsDirectory) { return EmptySet<FileSystemPath>.Instance; }

            var result = new HashSet<FileSystemPath>();
            // Files are inspected as metadata before any Assembly.LoadFrom call, so only files
            // that pass the marker check reach the load step. The using declaration disposes the
            // loader when the method returns.
            using var loader = new MetadataLoader(new VirtualFileSystemPath[] { myDirectoryPath.ToVirtualFileSystemPath(), myMainDirectoryPath.ToVirtualFileSystemPath() });
            foreach (var assemblyFile in myDirectoryPath.GetChildFiles("*.dll"))
            {
                try
                {
                    // The resolver callback answers false to every request, so the file's
                    // references are not resolved; only its own attribute list is needed.
                    var assembly = loader.TryLoadFrom(
                        assemblyFile.ToVirtualFileSystemPath(),
                        _ => false // Do not try to resolve assemblies
                    );

                    if (!IsJetDebuggerAssembly(assembly)) { continue; }

                    result.Add(assemblyFile);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Compares attribute type names as strings against the marker type's full name, so no
        /// attribute is instantiated. An assembly whose attributes cannot be read counts as
        /// unmarked.
        /// </summary>
        protected bool IsJetDebuggerAssembly(IMetadataAssembly assembly)
        {
            try
            {
                return assembly.CustomAttributesTypeNames.Any(type => type.FullName.ToString() == typeof(DebuggerAssemblyAttribute).FullName);
            }
            catch (Exception ex)
            {
                Logger.Warn($"Failed to read attributes of an assembly {assembly}: {ex.Message}. Skipping it.");
                return false;
            }
        }
    }
}
