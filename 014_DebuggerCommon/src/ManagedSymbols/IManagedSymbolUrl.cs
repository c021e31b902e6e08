using Debugger.Common.PathResolution;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// A symbol URL tied to the module whose symbols name it; MatchIgnoreModules compares the path alone.
  /// </summary>
  public interface IManagedSymbolUrl : ISymbolUrl
  {
    bool MatchIgnoreModules(string path);
  }
}
