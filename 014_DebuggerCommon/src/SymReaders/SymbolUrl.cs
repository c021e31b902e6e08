using System;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;

namespace Debugger.Common.SymReaders
{
  /// <summary>A document's path as a module's symbols name it; two urls are equal when both path and module are.</summary>
  public sealed record SymbolUrl(string OriginUrl, ISymbolModuleInfo ModuleInfo) : IManagedSymbolUrl
  {
    public ShortName ShortName => ShortName.Create(OriginUrl);

    public bool Match(string path) => path != null && string.Equals(Normalize(OriginUrl), Normalize(path), StringComparison.OrdinalIgnoreCase);

    public bool Match(ISymbolUrl url) => Match(url.OriginUrl);

    public bool MatchIgnoreModules(string path) => Match(path);

    public override string ToString() => OriginUrl;

    private static string Normalize(string path) => path.Replace('\\', '/');
  }
}
