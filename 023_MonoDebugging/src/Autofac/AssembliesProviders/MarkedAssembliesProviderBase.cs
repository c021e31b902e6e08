/*
 * Shared machinery for providers that return assemblies marked with DebuggerAssemblyAttribute.
 * ProcessRootAssembly walks breadth-first from a root assembly. Each dequeued assembly that
 * carries the marker is kept, together with the dependencies its marker lists. Its references are
 * then loaded and queued: a file in the root's directory is preferred, and an assembly resolved by
 * the runtime from outside that directory is dropped. The force-load flag chosen at construction
 * decides how every file is loaded through AssemblyLoadUtils. TryExtractMarkerAttribute is also
 * called directly by a subclass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac.AssembliesProviders.Utils;

// ReSharper disable GrammarMistakeInComment

namespace Mono.Debugging.Autofac.AssembliesProviders
{
    /// <summary>
    /// The base for marked assemblies providers. We need a provider to allow Autofac to inject any sort of components to out protocol or breakpoints resolution. 
    /// </summary>
    public abstract class MarkedAssembliesProviderBase : IInjectableAssembliesProvider
    {
        protected ILogger Logger { get; }
        /// <summary>
        /// Defaults to true through the constructor, which makes AssemblyLoadUtils load from the
        /// given path rather than from a same-named file beside the executing assembly.
        /// </summary>
        private readonly bool myForceLoad;

        protected MarkedAssembliesProviderBase(ILogger logger, bool forceLoad = true)
        {
            myForceLoad = forceLoad;
            Logger = logger;
        }

        protected ISet<Assembly> ProcessRootAssembly(Assembly rootAssembly)
        {
            var rootAssemblyDir = FileSystemPathEx.GetPath(rootAssembly).Directory;

            Logger.Verbose($"Root assembly dir: {rootAssemblyDir}");

            var assembliesToProcess = new Queue<Assembly>();
            assembliesToProcess.Enqueue(rootAssembly);

            var shoudLoadAssemblies = new HashSet<Assembly>();

            while (assembliesToProcess.Count > 0)
            {
                var curAsm = assembliesToProcess.Dequeue();
                var curAsmLocation = curAsm.TryGetPath();
                Logger.Trace($"Probing assembly {curAsm.FullName} at {curAsmLocation}");

                // An unmarked assembly is neither kept nor expanded, because its references are
                // never queued. For example, if a marked root references an unmarked A, and A
                // references a marked B, then B is never visited.
                if (!TryExtractMarkerAttribute(curAsm, out var marker)) { continue; }

                                    Logger.Verbose($"Adding {curAsm.FullName} because it's marked");
                    shoudLoadAssemblies.Add(curAsm);
                
                // Included dependencies go straight into the result without being queued, so their
                // own markers and references are never examined.
                if (marker.IncludedDependencies.Any())
                {
                    shoudLoadAssemblies.AddRange(CollectIncludedDependencies(marker.IncludedDependencies, curAsm, curAsmLocation));
                }

				// No visited set is kept, so an assembly referenced by several marked assemblies
				// is queued once for each of them. The HashSet only removes duplicates from the
				// result.
				foreach (var refName in curAsm.GetReferencedAssemblies())
				{
					// Any failure while resolving this reference is logged as a warning, the
					// reference is skipped, and the walk continues with the next one.
					try {
						Assembly loadedAsm = null;
						// References are probed in the root assembly's directory, not in the
						// referencing assembly's directory. For a reference named Foo, the probe
						// is rootDir/Foo.dll.
						var referencedAssemblyLocation = rootAssemblyDir / (refName.Name + ".dll");
						if (referencedAssemblyLocation.ExistsFile) {
							try
							{
								loadedAsm = AssemblyLoadUtils.LoadAssembly(referencedAssemblyLocation, myForceLoad);
							} catch (Exception ex) {
								Logger.Error(ex);
							}
						}
						// Reached when no file exists in the root directory or loading that file
						// failed. The runtime then resolves the name, and the result is queued
						// only if its path lies under the root directory.
						if(loadedAsm == null) {
							loadedAsm = Assembly.Load(refName);
							var package = loadedAsm.GetPath();
							// This continue skips only this reference and moves on to the next
							// reference of the same assembly.
							if (! rootAssemblyDir.IsPrefixOf(package)) { continue; } // do not load an assembly if it is outside of its main dll DIR of the root assembly.	
						}
						assembliesToProcess.Enqueue(loadedAsm);
					} catch(Exception ex) {
						Logger.Warn($"Failed to load assembly {refName}: {ex.Message}");
					}
				}
            }

            return shoudLoadAssemblies;
        }
        
        /// <summary>
        /// Returns false both when the marker is absent and when reading the attributes throws, so
        /// an unreadable assembly is treated as unmarked. In both cases the out value is null.
        /// </summary>
        protected bool TryExtractMarkerAttribute(Assembly assembly, out DebuggerAssemblyAttribute attribute)
        {
            attribute = null;
            try
            {
                attribute = assembly.GetCustomAttribute<DebuggerAssemblyAttribute>();
                return attribute != null;
            }
            catch (Exception ex)
            {
                Logger.Warn($"Failed to read attributes of an assembly {assembly}: {ex.Message}. Skipping it.");
                return false;
            }
        }

        protected IReadOnlyCollection<Assembly> CollectIncludedDependencies(IReadOnlyCollection<string> includedDependencies, Assembly currentAssembly, FileSystemPath currentAssemblyLocation)
        {
            return Logger.DoCalculation(
                operationName: nameof(CollectIncludedDependencies),
                description: $"Collecting included dependencies for assembly {currentAssembly.FullName}",
                calculation: () =>
                {
                    var result = new List<Assembly>(includedDependencies.Count);
                    foreach (var dependencyName in includedDependencies)
                    {
                        // Dependency names are resolved in the current assembly's own directory,
                        // unlike references in ProcessRootAssembly, which are probed in the root's
                        // directory.
                        var location = currentAssemblyLocation.Directory / (dependencyName + ".dll");
                        // A listed name with no file beside the assembly is only logged, and the
                        // dependency is left out.
                        if (!location.ExistsFile)
                        {
                            Logger.Verbose($"Skipping included dependency '{dependencyName}' from {currentAssembly.FullName}: Assembly file was not found on path '{location}'");
                            continue;
                        }

                        try
                        {
                            Logger.Verbose($"Adding included dependency {dependencyName} from file '{location}'");
                            result.Add(AssemblyLoadUtils.LoadAssembly(location, myForceLoad));
                        }
                        catch (Exception ex)
                        {
                            Logger.Warn($"Skipping included dependency '{dependencyName}' from {currentAssembly.FullName} because of error: {ex.Message}");
                        }
                    }

                    return result;
                });
        }

        /// <summary>
        /// Returns all assemblies that must be updated by autofac
        /// </summary>
        public abstract ISet<Assembly> GetAssemblies();
    }
}
