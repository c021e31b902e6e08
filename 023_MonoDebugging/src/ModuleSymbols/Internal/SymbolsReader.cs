/*
 * Holds the current managed symbol reader, which may be null, and passes each query on to it. When
 * no reader is set, it answers with a not-loaded info, false, null or an empty list. SetReader
 * swaps the whole reader at once, and the owning module symbols object handles locking.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;
using Microsoft.DiaSymReader;
using Debugger.Common;
using Debugger.Common.EnC;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;

namespace Mono.Debugging.ModuleSymbols.Internal
{
  internal class SymbolsReader
  {
    private IManagedSymbolReader myReader;

    public void SetReader(IManagedSymbolReader reader) =>
      myReader = reader;

    [NotNull]
    public InternalSymbolsInfo GetInternalSymbolsInfo()
    {
      if (myReader == null)
      {
        // A null reader means no successful load has happened yet.
        return InternalSymbolsInfo.SymbolsNotLoaded();
      }

      return InternalSymbolsInfo.SymbolsLoaded(myReader.SymbolsType);
    }

    /// <summary>
    /// Null propagation turns the no-reader case into false, so callers get a plain success flag.
    /// </summary>
    public bool ApplyEditAndContinueDelta(EnCDelta enCDelta) =>
      myReader?.TryUpdateReader(enCDelta) ?? false;

    [CanBeNull]
    public IManagedSymbolMethod GetMethod(uint token,
                                          SymbolsSourceType symbolsType,
                                          bool ignoreRestrictions) =>
      myReader?.GetMethod(token);

    [CanBeNull]
    public IManagedSymbolDocument GetDocument(ISymbolUrl url,
                                              SymbolsSourceType symbolsType,
                                              bool ignoreRestrictions) =>
      myReader?.GetDocument(url);

    [CanBeNull]
    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath,
                                              SymbolsSourceType symbolsType,
                                              bool ignoreRestrictions) =>
      myReader?.GetDocument(userPath);

    [NotNull]
    public IReadOnlyList<IManagedSymbolDocument> GetDocuments(SymbolsSourceType symbolsType,
                                                              bool ignoreRestrictions)
    {
      var documents = myReader?.GetDocuments();
      // A null reader and an empty result both become the shared empty array, so callers never
      // receive null.
      return documents.IsNullOrEmpty()
               ? Array.Empty<IManagedSymbolDocument>()
               : documents;
    }

    [CanBeNull]
    public T TryGetUnmanagedReader<T>(SymbolsSourceType symbolsType)
      where T : class, ISymUnmanagedReader =>
      myReader?.TryGetUnmanagedReader<T>();
  }
}
