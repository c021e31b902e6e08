using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using Mono.Debugging.ModuleSymbols.Internal;
using Mono.Debugging.Win32.CorAppDomainsInfo;

namespace Mono.Debugging.Win32.ModuleSymbols
{
  /// <summary>The symbols that come with the module's own file.</summary>
  public class CorModuleInternalSymbols : ModuleInternalSymbols<CorModuleInfo>
  {
    public CorModuleInternalSymbols([NotNull] CorModuleInfo moduleInfo) : base(moduleInfo, moduleInfo.Session)
    {
    }

    /// <summary>A module with no file (loaded from memory) has none to find.</summary>
    protected override OneOf<SymbolsData, SymbolsLoadingFailureReason> LoadInitialSymbols() =>
      myModuleInfo.AssemblyPath.IsEmpty
        ? SymbolsLoadingFailureReason.DynamicModule
        : LoadSymbolsFromAssemblyPath(myModuleInfo.AssemblyPath, myModuleInfo.Session.SymbolsKind);
  }
}
