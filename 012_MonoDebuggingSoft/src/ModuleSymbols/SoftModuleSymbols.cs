/*
 * Assembles a module's symbols for the soft debugger from three sources: internal symbols,
 * external symbol sources, and what the runtime reports. The internal and external parts go to the
 * base class, while all three go to a reader factory that decides which of them are read for a
 * request, and in which order.
 */
using System.Collections.Generic;
using Debugger.Common;
using JetBrains.Annotations;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.ModuleSymbols.Internal;
using Mono.Debugging.Soft.ModuleSymbols.Internal;
using Mono.Debugging.Soft.ModuleSymbols.Runtime;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;

namespace Mono.Debugging.Soft.ModuleSymbols
{
  public class SoftModuleSymbols : ModuleSymbols<SoftDebuggerModuleInfo>
  {
    [NotNull]
    private readonly SoftSymbolsReaderFactory myReaderFactory;

    public SoftModuleSymbols([NotNull] SoftDebuggerModuleInfo moduleInfo)
      : base(moduleInfo, new SoftModuleInternalSymbols(moduleInfo), new SoftModuleExternalSymbols(moduleInfo))
    {
      // The runtime source is handed only to the factory, not to the base class.
      var runtimeSymbols = new ModuleRuntimeSymbols(moduleInfo);
      myReaderFactory = new SoftSymbolsReaderFactory(InternalSymbols, ExternalSymbols, runtimeSymbols);
    }

    protected override IReadOnlyList<IInnerModuleSymbols> GetSymbolsToRead(SymbolsSourceType symbolsSourceType,
      SymbolsReaderOptions options)
    {
      return myReaderFactory.GetSymbolsToRead(symbolsSourceType, options);
    }
  }
}
