using System;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.ModuleSymbols;

namespace Mono.Debugging.Client.ModulesView
{
  public abstract class ModulesView<TModule> : IModulesView
    where TModule : class, IModuleInfo
  {
    public void EnableDecompiledSources(IModuleInfo moduleInfo)
    {
      ToggleDecompiledSources(moduleInfo, enabled: true);
    }

    public void DisableDecompiledSources(IModuleInfo moduleInfo)
    {
      ToggleDecompiledSources(moduleInfo, enabled: false);
    }

    public SymbolsLoadingResult LoadSymbols(IModuleInfo moduleInfo)
    {
      var result = moduleInfo.Symbols.Load(SymbolsSearchPlace.All);
      SymbolsChangedForModule(moduleInfo, result);
      return result;
    }

    public SymbolsLoadingResult LoadSymbolsFrom(IModuleInfo moduleInfo,
      bool allowVersionsMismatch, string pathToSymbols)
    {
      // The path string goes through TryParse, so the parsed result, not the raw string, reaches
      // Update together with the mismatch flag and the Local symbols kind.
      var symbolsPath = JetBrains.Util.FileSystemPath.TryParse(pathToSymbols);
      var result = moduleInfo.Symbols.Update(symbolsPath, allowVersionsMismatch,
        Debugger.Common.ManagedSymbols.DebugSymbolsKind.Local);
      SymbolsChangedForModule(moduleInfo, result);
      return result;
    }

    private void SymbolsChangedForModule(IModuleInfo moduleInfo,
      SymbolsLoadingResult result)
    {
      OnSymbolsChanged(ToTargetModule(moduleInfo), result);
    }

    protected abstract void OnSymbolsChanged([NotNull] TModule moduleInfo,
      SymbolsLoadingResult result);

    private void ToggleDecompiledSources([NotNull] IModuleInfo moduleInfo, bool enabled)
    {
      if (enabled)
        moduleInfo.Symbols.EnableDecompiledSources();
      else
        moduleInfo.Symbols.DisableDecompiledSources();

      OnDecompiledSourcesToggled(ToTargetModule(moduleInfo));
    }

    [NotNull]
    private static TModule ToTargetModule([NotNull] IModuleInfo moduleInfo)
    {
      // The cast runs after the Symbols call, so when a module is of the wrong type this
      // ArgumentException leaves the symbols change in place and the hook is skipped.
      if (!(moduleInfo is TModule targetModule))
        throw new ArgumentException(
          "Wrong module received. " +
          $"Expected: {nameof(TModule)} Received: {moduleInfo.GetType()}");

      return targetModule;
    }

    protected abstract void OnDecompiledSourcesToggled([NotNull] TModule moduleInfo);
  }
}
