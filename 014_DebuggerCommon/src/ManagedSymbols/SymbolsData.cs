using Debugger.Common.Location;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// A symbols reader together with where its symbols were read from.
  /// </summary>
  public sealed class SymbolsData
  {
    public SymbolsData(IManagedSymbolReader reader, ISymbolsLocation symbols)
    {
      Reader = reader;
      Symbols = symbols;
    }

    public IManagedSymbolReader Reader { get; }
    public ISymbolsLocation Symbols { get; }
  }
}
