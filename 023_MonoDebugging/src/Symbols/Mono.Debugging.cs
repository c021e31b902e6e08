/*
 * Adds candidates for Azure App Service. When running there, the .pdb name of the assembly is
 * looked for in site/wwwroot and site/wwwroot/bin under HOME.
 */
using System;
using System.Collections.Generic;
using Debugger.Common.Location;
using Debugger.Common.Location.Utils;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Symbols
{
  [DebuggerSessionComponent]

  public class AzureAppServicePdbPossibleLocationsFinder : IPdbPossibleLocationsFinder
  {
    public IEnumerable<ISymbolsLocation> FindPdbsForAssembly(FileSystemPath assemblyPath)
    {
      // This check runs when FindPdbsForAssembly is called, while the path building below is
      // deferred until the result is enumerated.
      if (!EnvironmentUtils.RunningInAzureAppService())
        return EmptyArray<ISymbolsLocation>.Instance;

      return GetPdbFromSiteRoot(assemblyPath);
    }

    [NotNull]
    private static IEnumerable<ISymbolsLocation> GetPdbFromSiteRoot([NotNull] FileSystemPath assemblyPath)
    {
      var homeFolder = FileSystemPath.TryParse(Environment.GetEnvironmentVariable("HOME"));
      if (homeFolder.IsEmpty)
        yield break;

      var wwwRootFolder = homeFolder / "site" / "wwwroot";
      var pdbFileName = assemblyPath.ChangeExtension("pdb").Name;

      // With HOME=/home and App.dll, the candidates are /home/site/wwwroot/App.pdb and then
      // /home/site/wwwroot/bin/App.pdb. Each is yielded only if it is valid on this OS.
      var pathInWwwRoot = wwwRootFolder / pdbFileName;
      if (pathInWwwRoot.IsValidOnCurrentOS)
        yield return pathInWwwRoot.ToSymbolsLocation();

      var pathInWwwRootBin = wwwRootFolder / "bin" / pdbFileName;
      if (pathInWwwRootBin.IsValidOnCurrentOS)
        yield return pathInWwwRootBin.ToSymbolsLocation();
    }
  }
}
