using System;

namespace Debugger.Common
{
  /// <summary>
  /// Where the symbols of a module may come from; queries combine the sources they accept.
  /// </summary>
  [Flags]
  public enum SymbolsSourceType
  {
    None = 0,
    /// <summary>The module's own PDB, found beside it or loaded from bytes.</summary>
    Internal = 1 << 0,
    PdbReader = 1 << 1,
    RuntimeSymbols = 1 << 2,
    RuntimeSymbolsUpdated = 1 << 3,
    SoftDebuggerRuntime = 1 << 4,
    InMemoryStorage = 1 << 5,
    RuntimeMetadata = 1 << 6,
    JitOptimized = 1 << 7,
    LocalSource = 1 << 8,
    LocalWithPdbAlternative = 1 << 9,
    LocalCache = 1 << 10,
    IdeCache = 1 << 11,
    Decompiled = 1 << 12,
    LocalCacheDecompiledSources = 1 << 13,
    IdeCacheDecompiledSources = 1 << 14,
    RuntimeDecompiledSources = 1 << 15,

    /// <summary>Symbols from outside the module: downloaded, cached or decompiled.</summary>
    ExternalSources = LocalSource | LocalWithPdbAlternative | LocalCache | IdeCache,
    External = ExternalSources | Decompiled | LocalCacheDecompiledSources | IdeCacheDecompiledSources | RuntimeDecompiledSources,
    /// <summary>The symbols the module itself brings, as the runtime reports them.</summary>
    Usual = Internal | PdbReader | RuntimeSymbols | RuntimeSymbolsUpdated | SoftDebuggerRuntime | InMemoryStorage,
    Any = Usual | External,
    All = Any | RuntimeMetadata | JitOptimized,
    BestQualityLoaded = Usual | ExternalSources,
    BestQuality = BestQualityLoaded | Decompiled,
    Auto = BestQuality,
    Default = Usual,
  }
}
