/*
 * A symbols reader with a known SymbolsType that may accept an EnCDelta through TryUpdateReader.
 */
using Debugger.Common.EnC;
using Debugger.Common.ManagedSymbols;

namespace Mono.Debugging.ModuleSymbols.Internal
{
  public interface IInternalSymbolsReader : ISymbolsReader
  {
    SymbolsType SymbolsType { get; }

    bool TryUpdateReader(EnCDelta enCDelta);
  }
}
