/*
 * Base class for choosing which symbol stores a lookup reads. Subclasses yield candidates from
 * GetSymbols, and the two Create helpers return a store or null depending on the source flags.
 * GetSymbolsToRead drops the nulls.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using Debugger.Common;
using Mono.Debugging.ModuleSymbols.Internal;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.ModuleSymbols.Utils;

#nullable enable
namespace Mono.Debugging.ModuleSymbols
{
  public abstract class SymbolsReaderFactory
  {
    private IModuleInternalSymbols myInternalSymbols;
    private IModuleExternalSymbols myExternalSymbols;

    [NotNull]
    protected abstract IEnumerable<IInnerModuleSymbols> GetSymbols(SymbolsSourceType symbolsSourceType, SymbolsReaderOptions options);

    protected SymbolsReaderFactory(
      [NotNull] IModuleInternalSymbols internalSymbols,
      [NotNull] IModuleExternalSymbols externalSymbols)
    {
      myInternalSymbols = internalSymbols;
      myExternalSymbols = externalSymbols;
    }

    public IReadOnlyList<IInnerModuleSymbols> GetSymbolsToRead(SymbolsSourceType symbolsSourceType, SymbolsReaderOptions options)
    {
      // Built as a list so SymbolsReaderWithLocks.Create can check Count. An all-null sequence
      // becomes an empty list.
      return GetSymbols(symbolsSourceType, options)
        .Where(symbols => symbols != null)
        .ToList();
    }

    [CanBeNull]
    protected IInnerModuleSymbols CreateExternalSymbolsReader(SymbolsSourceType symbolsSourceType)
    {
      // Any of the four cache flags selects the external store. For example, IdeCache alone gives
      // a non-null value, while RuntimeMetadata alone gives null.
      var external = symbolsSourceType.ExtractExternalSymbols();

      return external != null ? myExternalSymbols : null;
    }

    [CanBeNull]
    protected IInnerModuleSymbols CreateInternalSymbolsReader(SymbolsSourceType symbolsSourceType)
    {
      return symbolsSourceType.Has(SymbolsSourceType.Internal) ? myInternalSymbols : null;
    }
  }
}
