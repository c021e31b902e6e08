using Debugger.Common.EnC;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.ModuleSymbols
{
  public interface IModuleSymbols : IReadonlyModuleSymbols
  {
    SymbolsLoadingResult Load(SymbolsSearchPlace symbolsSearchPlace);

    SymbolsLoadingResult Update([NotNull] byte[] symbols, DebugSymbolsKind debugSymbolsKind);
    
    /// <summary>
    /// allowVersionsMismatch lets a symbols file load even when it does not match the module.
    /// </summary>
    SymbolsLoadingResult Update([NotNull] FileSystemPath symbolsPath, bool allowVersionsMismatch, DebugSymbolsKind debugSymbolsKind);
    
    /// <summary>
    /// Returns false when the delta could not be applied.
    /// </summary>
    bool ApplyEditAndContinueDelta(EnCDelta enCDelta);

    void PromoteExternalSymbols();

    void DemoteExternalSymbols();

    /// <summary>
    /// When we toggle decompiled sources, we should reload symbols
    /// </summary>
    void DisableDecompiledSources();

    /// <summary>
    /// When we toggle decompiled sources, we should reload symbols
    /// </summary>
    void EnableDecompiledSources();
  }
}
