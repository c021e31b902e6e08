using System;

namespace Debugger.Common
{
  /// <summary>
  /// The kinds of symbols from outside a module that a session accepts.
  /// </summary>
  [Flags]
  public enum ExternalSymbols
  {
    None = 0,
    LocalCache = 1 << 0,
    IdeCache = 1 << 1,
    LocalCacheDecompiledSources = 1 << 2,
    IdeCacheDecompiledSources = 1 << 3,
    ExternalSymbolsFile = 1 << 4,
    Decompiled = 1 << 5,
    MetadataOnly = 1 << 6,
    NormalizedType = 1 << 7,
    NuGetOrg = 1 << 8,
    VendorProvidedSymbols = 1 << 9,
    Index = 1 << 10,
    DecompiledSourcesEnabled = Decompiled | LocalCacheDecompiledSources | IdeCacheDecompiledSources,
  }
}
