/*
 * Carries the promote-external flag from ModuleSymbols into the subclass's store selection.
 */
namespace Mono.Debugging.ModuleSymbols
{
  public readonly struct SymbolsReaderOptions
  {
    public SymbolsReaderOptions(bool promoteExternalSymbols)
    {
      PromoteExternalSymbols = promoteExternalSymbols;
    }

    public bool PromoteExternalSymbols { get; }
  }
}
