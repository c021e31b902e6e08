/*
 * Wraps a reader over one or more symbol stores so that each lookup runs while the read locks of
 * all those stores are held. Create builds an AggregatedReader over the list and collects every
 * non-null lock the stores return. Each interface method then goes through WithReadLocks, which
 * takes the locks, calls the inner reader and releases the locks in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Threading;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Microsoft.DiaSymReader;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.ModuleSymbols.Utils;

#nullable enable
namespace Mono.Debugging.ModuleSymbols
{
  public class SymbolsReaderWithLocks : ISymbolsReader
  {
    [NotNull] private readonly ISymbolsReader myReader;
    [NotNull] private readonly IReadOnlyCollection<IReaderWriterLock> myLocks;

    private SymbolsReaderWithLocks(
      [NotNull] ISymbolsReader reader,
      [NotNull] IReadOnlyCollection<IReaderWriterLock> locks)
    {
      myReader = reader;
      myLocks = locks;
    }

    [CanBeNull]
    public static SymbolsReaderWithLocks Create(IReadOnlyList<IInnerModuleSymbols> symbols)
    {
      // No stores means no reader. ModuleSymbols turns this into null results or an empty list.
      if (symbols.Count == 0)
        return null;

      ISymbolsReader reader = symbols.Count != 0
        ? new AggregatedReader(symbols)
        : symbols[0];

      // Stores whose GetLock returns null add nothing, so the lock array can be shorter than the
      // store list.
      var locks = symbols.SelectNotNull(x => x.GetLock()).ToArray();
      return new SymbolsReaderWithLocks(reader, locks);
    }

    public IManagedSymbolMethod GetMethod(uint token, SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      return this.WithReadLocks(reader => reader.GetMethod(token, symbolsType, ignoreRestrictions));
    }

    public IManagedSymbolDocument GetDocument(ISymbolUrl url, SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      return this.WithReadLocks(reader => reader.GetDocument(url, symbolsType, ignoreRestrictions));
    }

    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath, SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      return this.WithReadLocks(reader => reader.GetDocument(userPath, symbolsType, ignoreRestrictions));
    }

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments(SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      return this.WithReadLocks(reader => reader.GetDocuments(symbolsType, ignoreRestrictions));
    }

    public T TryGetUnmanagedReader<T>(SymbolsSourceType symbolsType) where T : class, ISymUnmanagedReader
    {
      return this.WithReadLocks(reader => reader.TryGetUnmanagedReader<T>(symbolsType));
    }

    private T WithReadLocks<T>([NotNull] System.Func<ISymbolsReader, T> func)
    {
      try
      {
        this.AcquireLocks();
        // The locks are released in the finally block whether func returns or throws.
        return func(myReader);
      }
      finally
      {
        this.ReleaseLocks();
      }
    }

    private void AcquireLocks()
    {
      // Locks are taken one at a time in collection order, and ReleaseLocks walks the same order.
      foreach (IReaderWriterLock @lock in myLocks)
        @lock.AcquireReadLock();
    }

    private void ReleaseLocks()
    {
      foreach (IReaderWriterLock @lock in myLocks)
        @lock.ReleaseReadLock();
    }
  }
}
