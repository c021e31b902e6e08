using JetBrains.Lifetimes;
using JetBrains.Util;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// Makes the symbols readers of modules; a reader lives as long as the given lifetime.
  /// </summary>
  public interface IManagedSymbolReaderFactory
  {
    OneOf<SymbolsData, SymbolsLoadingFailureReason> CreateManagedSymbolReader(Lifetime lifetime, SymbolsInfo symbolsInfo,
      bool allowVersionsMismatch, ISymbolModuleInfo moduleInfo);

    /// <summary>Looks for the symbols of the assembly itself, beside it or embedded in it.</summary>
    OneOf<SymbolsData, SymbolsLoadingFailureReason> CreateManagedSymbolReaderForAssembly(Lifetime lifetime, FileSystemPath assemblyPath,
      DebugSymbolsKind symbolsKind, ISymbolModuleInfo moduleInfo);
  }
}
