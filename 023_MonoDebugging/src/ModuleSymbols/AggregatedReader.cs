/*
 * Presents several symbol readers as one. Lookups for a single method or document ask the readers
 * in collection order and return the first non-null answer. Document listing merges the documents
 * of every reader, keeping one per origin URL. Access to the unmanaged reader goes to the first
 * reader only.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Debug;
using Debugger.Common;
using Debugger.Common.Location;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.ModuleSymbols
{
  internal class AggregatedReader : ISymbolsReader
  {
    [NotNull] private readonly IReadOnlyCollection<ISymbolsReader> myReaders;

    public AggregatedReader([NotNull] IReadOnlyCollection<ISymbolsReader> readers)
    {
      myReaders = readers;
    }

    public IManagedSymbolMethod GetMethod(uint token, SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      // Reader order sets priority: when two readers both know the token, the method from the
      // earlier reader is returned.
      return myReaders.Select(reader => reader.GetMethod(token, symbolsType, ignoreRestrictions)).FirstNotNull();
    }

    public IManagedSymbolDocument GetDocument(ISymbolUrl url, SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      return myReaders.Select(reader => reader.GetDocument(url, symbolsType, ignoreRestrictions)).FirstNotNull();
    }

    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath, SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      return myReaders.Select(reader => reader.GetDocument(userPath, symbolsType, ignoreRestrictions)).FirstNotNull();
    }

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments(SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      // Documents that share an Url.OriginUrl are reduced to one, so a source known to two readers
      // appears once in the list.
      return myReaders.SelectMany(reader => reader.GetDocuments(symbolsType, ignoreRestrictions))
        .Distinct(document => document.Url.OriginUrl)
        .ToList();
    }

    public T TryGetUnmanagedReader<T>(SymbolsSourceType symbolsType) where T : class, Microsoft.DiaSymReader.ISymUnmanagedReader
    {
      // Only the first reader is consulted, and an empty collection makes First throw
      // InvalidOperationException.
      return myReaders.First().TryGetUnmanagedReader<T>(symbolsType);
    }
  }
}
