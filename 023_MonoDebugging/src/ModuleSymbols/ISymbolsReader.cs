/*
 * Basic symbol lookup, extended by both the inner and internal readers: a method by token, a
 * document by symbol URL or user path, all documents, and an unmanaged reader of type T. Each call
 * names the symbols source type and whether restrictions are ignored. Single lookups may return
 * null, while GetDocuments is marked non-null.
 */
using System.Collections.Generic;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using Microsoft.DiaSymReader;

namespace Mono.Debugging.ModuleSymbols
{
  public interface ISymbolsReader
  {
    [CanBeNull]
    IManagedSymbolMethod GetMethod(uint token, SymbolsSourceType symbolsType, bool ignoreRestrictions);

    [CanBeNull]
    IManagedSymbolDocument GetDocument([NotNull] ISymbolUrl url,
                             SymbolsSourceType symbolsType,
                             bool ignoreRestrictions);

    [CanBeNull]
    IManagedSymbolDocument GetDocument([NotNull] IUserDebugPath userPath,
                             SymbolsSourceType symbolsType,
                             bool ignoreRestrictions);

    [NotNull]
    IReadOnlyList<IManagedSymbolDocument> GetDocuments(SymbolsSourceType symbolsType, bool ignoreRestrictions);

    [CanBeNull]
    T TryGetUnmanagedReader<T>(SymbolsSourceType symbolsType) 
      where T : class, ISymUnmanagedReader;
  }
}
