using System.Collections.Generic;
using Debugger.Common.ManagedSymbols;

namespace Mono.Debugging.Client.PathResolution
{
  /// <summary>
  /// The symbol documents that one symbol URL or one user path stands for.
  /// </summary>
  public interface IVirtualPathSymbolManager
  {
    IEnumerable<IManagedSymbolDocument> GetDocuments();
  }
}
