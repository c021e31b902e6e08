/*
 * Combines a module's internal symbols, read from its own file, with its external symbols, found
 * elsewhere. The nested factory sets the order in which readers over the two are tried: internal
 * before external, or external first when the options promote external symbols.
 */
using System.Collections.Generic;
using Debugger.Common;
using JetBrains.Annotations;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.ModuleSymbols.Internal;
using Mono.Debugging.Win32.CorAppDomainsInfo;

namespace Mono.Debugging.Win32.ModuleSymbols
{
  /// <summary>A module's symbols: those next to its file, and those found elsewhere for its version id.</summary>
  public class CorModuleSymbols : ModuleSymbols<CorModuleInfo>
  {
    [NotNull] private readonly ReaderFactory myReaderFactory;

    public CorModuleSymbols([NotNull] CorModuleInfo moduleInfo)
      : base(moduleInfo, new CorModuleInternalSymbols(moduleInfo), new SoftModuleExternalSymbols(moduleInfo))
    {
      // InternalSymbols and ExternalSymbols are read here in the body, after the base constructor
      // has received the two sources passed to it.
      myReaderFactory = new ReaderFactory(InternalSymbols, ExternalSymbols);
    }

    protected override IReadOnlyList<IInnerModuleSymbols> GetSymbolsToRead(SymbolsSourceType symbolsSourceType, SymbolsReaderOptions options) =>
      myReaderFactory.GetSymbolsToRead(symbolsSourceType, options);

    /// <summary>Internal symbols first, unless external ones are promoted.</summary>
    private sealed class ReaderFactory : SymbolsReaderFactory
    {
      public ReaderFactory(IModuleInternalSymbols internalSymbols, IModuleExternalSymbols externalSymbols) : base(internalSymbols, externalSymbols)
      {
      }

      protected override IEnumerable<IInnerModuleSymbols> GetSymbols(SymbolsSourceType symbolsSourceType, SymbolsReaderOptions options)
      {
        // The two checks are opposite, so exactly one external reader is yielded. With
        // PromoteExternalSymbols set the order is external then internal; without it, internal
        // then external.
        if (options.PromoteExternalSymbols)
          yield return CreateExternalSymbolsReader(symbolsSourceType);
        yield return CreateInternalSymbolsReader(symbolsSourceType);
        if (!options.PromoteExternalSymbols)
          yield return CreateExternalSymbolsReader(symbolsSourceType);
      }
    }
  }
}
