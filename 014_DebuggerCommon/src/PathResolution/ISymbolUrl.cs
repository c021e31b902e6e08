using Debugger.Common.ManagedSymbols;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// A document URL as the symbols of a module name it, with the file name it ends in.
  /// </summary>
  public interface ISymbolUrl
  {
    string OriginUrl { get; }
    ShortName ShortName { get; }
    ISymbolModuleInfo ModuleInfo { get; }
    bool Match(string path);
    bool Match(ISymbolUrl url);
  }
}
