using System;
using Debugger.Common.PathResolution;

namespace Mono.Debugging.Utils
{
  public static class SymbolUrlEx
  {
    /// <summary>
    /// The user's path of a document URL from symbols: a file: URI becomes its local path, any other URL stays
    /// as it is.
    /// </summary>
    public static IUserDebugPath ResolveUserPathOrConvertUrl(this ISymbolUrl url) =>
      new UserDebugPath(Uri.TryCreate(url.OriginUrl, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : url.OriginUrl);
  }
}
