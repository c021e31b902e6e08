/*
 * The base class for path resolvers that map a symbol url's module to a project output assembly.
 * It reads the module's assembly name and asks the output assemblies provider for matches by that
 * name. When several match, it picks the one whose location is nearest the module's assembly path.
 */
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.OutputAssemblies;
using Debugger.Common.PathResolution;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Client.PathResolution
{
  public abstract class OutputAssembliesBasedResolver
  {
    protected Mono.Debugging.ExternalProviders.IOutputAssembliesProvider
      OutputAssembliesProvider { get; }

    protected OutputAssembliesBasedResolver(
      Mono.Debugging.ExternalProviders.IOutputAssembliesProvider outputAssembliesProvider)
    {
      OutputAssembliesProvider = outputAssembliesProvider;
    }

    protected DebuggerOutputAssemblyInfo? TryGetDebuggerOutputAssemblyInfo(
      ISymbolUrl url)
    {
      var moduleInfo = url.ModuleInfo as IModuleInfo;
      var assemblyName = moduleInfo?.Metadata?.MetadataAssembly?.AssemblyName;
      if (assemblyName == null) return null;

      // Reading Result waits synchronously until the provider's asynchronous lookup completes.
      var outputAssemblies = OutputAssembliesProvider
        .GetOutputAssemblies()
        .Result
        .GetOutputAssemblies(assemblyName.Name);

      if (outputAssemblies.IsEmpty()) return null;

      var assemblyLocation = moduleInfo.Metadata?.AssemblyPath;
      return TryGetOutputAssemblyInfo(outputAssemblies, assemblyLocation);
    }

    [Pure]
    private static DebuggerOutputAssemblyInfo TryGetOutputAssemblyInfo(
      [NotNull] IReadOnlyCollection<DebuggerOutputAssemblyInfo> outputAssemblies,
      [CanBeNull] FileSystemPath assemblyLocation)
    {
      // A single match is returned directly; the empty case cannot reach here because the caller
      // has already checked IsEmpty.
      if (outputAssemblies.Count <= 1)
        return outputAssemblies.FirstOrDefault();

      // We cannot determine project by assembly location
      if (assemblyLocation.IsNullOrEmpty() || !assemblyLocation.IsAbsolute)
        return outputAssemblies.FirstOrDefault();

      // For example, with the same assembly built into two project output folders, the entry whose
      // AssemblyLocation is nearest the loaded module's path wins, as judged by
      // DebugPathsUtils.GetNearest.
      return DebugPathsUtils.GetNearest(assemblyLocation, outputAssemblies, info => info.AssemblyLocation);
    }
  }
}
