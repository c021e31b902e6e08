using System.Collections.Generic;
using Debugger.Common.EnC;
using Debugger.Common.PathResolution;
using Microsoft.DiaSymReader;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// Reads the symbols of one module: methods by token, documents by symbol URL or user path.
  /// </summary>
  public interface IManagedSymbolReader
  {
    SymbolsType SymbolsType { get; }
    bool TryUpdateReader(EnCDelta enCDelta);
    IManagedSymbolMethod GetMethod(uint token);
    IManagedSymbolDocument GetDocument(ISymbolUrl url);
    IManagedSymbolDocument GetDocument(IUserDebugPath userPath);
    IReadOnlyList<IManagedSymbolDocument> GetDocuments();
    T TryGetUnmanagedReader<T>() where T : class, ISymUnmanagedReader;
  }
}
