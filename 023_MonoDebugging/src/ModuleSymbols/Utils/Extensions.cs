/*
 * Helpers over symbol source flags and results. They map source flags to external cache kinds,
 * test for runtime sources, check the internal load state, and turn a OneOf result into a
 * SymbolsLoadingResult.
 */
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Threading;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Mono.Debugging.ModuleSymbols.Utils;

namespace Mono.Debugging.ModuleSymbols.Utils
{
  public static class Extensions
  {
    public static ExternalSymbols? ExtractExternalSymbols(this SymbolsSourceType symbolsSourceType)
    {
      // Each of the four cache flags maps to its ExternalSymbols counterpart. For example,
      // IdeCache|LocalCache gives IdeCache|LocalCache, and a type with none of the four gives null
      // rather than an empty value.
      ExternalSymbols externalSymbols = default(ExternalSymbols);
      if (symbolsSourceType.Has(SymbolsSourceType.IdeCache))
        externalSymbols |= ExternalSymbols.IdeCache;
      if (symbolsSourceType.Has(SymbolsSourceType.IdeCacheDecompiledSources))
        externalSymbols |= ExternalSymbols.IdeCacheDecompiledSources;
      if (symbolsSourceType.Has(SymbolsSourceType.LocalCache))
        externalSymbols |= ExternalSymbols.LocalCache;
      if (symbolsSourceType.Has(SymbolsSourceType.LocalCacheDecompiledSources))
        externalSymbols |= ExternalSymbols.LocalCacheDecompiledSources;
      return externalSymbols != default(ExternalSymbols) ? new ExternalSymbols?(externalSymbols) : new ExternalSymbols?();
    }

    public static bool HasRuntimeSymbols(this SymbolsSourceType symbolsSourceType)
    {
      // True if either runtime flag is present.
      return symbolsSourceType.Has(SymbolsSourceType.RuntimeMetadata) || symbolsSourceType.Has(SymbolsSourceType.RuntimeDecompiledSources);
    }

    public static bool InternalSymbolsLoaded(this IModuleSymbols moduleSymbols)
    {
      return moduleSymbols.GetInternalSymbolsInfo().AreLoaded;
    }

    public static SymbolsLoadingResult ToSymbolsLoadingResult<T>(this OneOf<T, SymbolsLoadingFailureReason> symbolsUpdateResult)
    {
      // The failure branch uses the implicit conversion from SymbolsLoadingFailureReason. A
      // successful result carries no payload, so the value of T is dropped.
      return symbolsUpdateResult.IsSuccess ? SymbolsLoadingResult.Success() : symbolsUpdateResult.GetFailure();
    }

    public static void AssertWriteAccessAllowed(this IReaderWriterLock readerWriterLock)
    {
    }

    public static void AssertReadAccessAllowed(this IReaderWriterLock readerWriterLock)
    {
    }
  }
}
