/*
 * Orders the module's symbol sources for reading. With PromoteExternalSymbols, external comes
 * first, then internal, then runtime; otherwise internal, then runtime, then external.
 */
using System.Collections.Generic;
using Debugger.Common;
using JetBrains.Annotations;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.ModuleSymbols.Internal;
using Mono.Debugging.ModuleSymbols.Utils;
using Mono.Debugging.Soft.ModuleSymbols.Runtime;

namespace Mono.Debugging.Soft.ModuleSymbols
{
  public class SoftSymbolsReaderFactory : SymbolsReaderFactory
  {
    private ModuleRuntimeSymbols myRuntimeSymbols;

    public SoftSymbolsReaderFactory([NotNull] IModuleInternalSymbols internalSymbols,
      [NotNull] IModuleExternalSymbols externalSymbols, [NotNull] ModuleRuntimeSymbols runtimeSymbols)
      : base(internalSymbols, externalSymbols)
    {
      myRuntimeSymbols = runtimeSymbols;
    }

    /// <summary>
    /// The runtime entry is null when runtime symbols are not requested, so the yielded sequence
    /// can hold nulls; the position of each entry is the reading order.
    /// </summary>
    protected override IEnumerable<IInnerModuleSymbols> GetSymbols(SymbolsSourceType symbolsSourceType,
      SymbolsReaderOptions options)
    {
      if (options.PromoteExternalSymbols)
      {
        yield return CreateExternalSymbolsReader(symbolsSourceType);
        yield return CreateInternalSymbolsReader(symbolsSourceType);
        yield return CreateRuntimeSymbolsReader(symbolsSourceType);
      }
      else
      {
        yield return CreateInternalSymbolsReader(symbolsSourceType);
        yield return CreateRuntimeSymbolsReader(symbolsSourceType);
        yield return CreateExternalSymbolsReader(symbolsSourceType);
      }
    }

    [CanBeNull]
    private IInnerModuleSymbols CreateRuntimeSymbolsReader(SymbolsSourceType symbolsSourceType)
    {
      // Returns the same runtime symbols instance on every call rather than a new reader.
      if (!symbolsSourceType.HasRuntimeSymbols())
        return null;

      return myRuntimeSymbols;
    }
  }
}
