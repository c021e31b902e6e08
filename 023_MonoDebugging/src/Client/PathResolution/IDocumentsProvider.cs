using System.Collections.Generic;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;

namespace Mono.Debugging.Client.PathResolution
{
  /// <summary>
  /// The loaded modules' symbol documents for a symbol URL or a user path, from the given kind of symbols.
  /// </summary>
  public interface IDocumentsProvider
  {
    IEnumerable<IManagedSymbolDocument> GetDocuments(IUserDebugPath userPath, SymbolsSourceType sourceType);

    IEnumerable<IManagedSymbolDocument> GetDocuments(IManagedSymbolUrl url, SymbolsSourceType sourceType);
  }
}
