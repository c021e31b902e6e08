using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.ModuleSymbols;

namespace Mono.Debugging.Client.ModulesView
{
  /// <summary>
  /// The modules window's actions on a loaded module: decompiled sources on or off, symbols loaded from
  /// the usual places or from a given path.
  /// </summary>
  public interface IModulesView
  {
    void EnableDecompiledSources(IModuleInfo moduleInfo);
    void DisableDecompiledSources(IModuleInfo moduleInfo);
    SymbolsLoadingResult LoadSymbols(IModuleInfo moduleInfo);
    SymbolsLoadingResult LoadSymbolsFrom(IModuleInfo moduleInfo, bool allowVersionsMismatch, string pathToSymbols);
  }
}
