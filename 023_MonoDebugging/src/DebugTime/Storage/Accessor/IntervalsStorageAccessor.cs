/*
 * Three classes share one DebugIntervalsStorage and one ReaderWriterLockSlim; the accessor builds
 * both and forwards calls. Border events are queued and applied in batches by a long-running
 * background task under the write lock, so reporting a border does not wait for storage.
 * Calculations run under the read lock and return null when the range reaches before the storage's
 * last clean time. CleanBefore and Reset take the write lock directly. Because queueing is
 * asynchronous, a calculation may not yet reflect borders that were just reported.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Diagnostics;
using JetBrains.Util.Concurrency;
using JetBrains.Util.Logging;

using Mono.Debugging.DebugTime.Models;
using Mono.Debugging.DebugTime.Calculators;

namespace Mono.Debugging.DebugTime.Storage.Accessor
{
  internal class IntervalsStorageAccessor
  {
    readonly IntervalsStorageWriter myWriter;
    readonly IntervalsStorageReader myReader;

    /// <summary>
    /// This single lock is shared with both the reader and the writer, so batches, cleanup and
    /// queries never overlap.
    /// </summary>
    readonly ReaderWriterLockSlim myLock = new ReaderWriterLockSlim();
    readonly DebugIntervalsStorage myStorage = new DebugIntervalsStorage();

    public IntervalsStorageAccessor(Lifetime lifetime)
    {
      myWriter = new IntervalsStorageWriter(lifetime, myStorage, myLock);
      myReader = new IntervalsStorageReader(myStorage, myLock);
    }

    public long? Calculate(Lifetime queryLifetime, long from, long to, IDebugTimeCalculator calculator) =>
      myReader.Calculate(queryLifetime, from, to, calculator);

    public void IntervalOpened(IntervalBorder border) => myWriter.IntervalOpened(border);
    public void IntervalClosed(IntervalBorder border) => myWriter.IntervalClosed(border);

    public void CleanBefore(long time) => myWriter.CleanBefore(time);
    public void Reset() => myWriter.Reset();
  }

  internal class IntervalsStorageReader
  {
    DebugIntervalsStorage myStorage;
    ReaderWriterLockSlim myStorageLock;

    public IntervalsStorageReader(DebugIntervalsStorage storage, ReaderWriterLockSlim storageLock)
    {
      myStorage = storage;
      myStorageLock = storageLock;
    }

    public long? Calculate(Lifetime queryLifetime, long from, long to, IDebugTimeCalculator calculator)
    {
      // E.g. with LastCleanTime 100, a query from 50 to 200 returns null, while 120 to 200 goes to
      // the calculator.
      using (myStorageLock.UsingReadLock())
        return from < myStorage.LastCleanTime || to < myStorage.LastCleanTime
          ? (long?)null
          : calculator.Calculate(queryLifetime, from, to, myStorage.ClosedIntervals, myStorage.OpenIntervals);
    }
  }

  internal class IntervalsStorageWriter
  {
    const int BATCH_SIZE = 30;

    readonly DebugIntervalsStorage myStorage;
    readonly ReaderWriterLockSlim myStorageLock;
    /// <summary>
    /// Queue of (border, isOpened) pairs; the ConcurrentQueue backing keeps them in submission
    /// order, so opens and closes are applied in the order they were reported.
    /// </summary>
    readonly BlockingCollection<Pair<IntervalBorder, bool>> myRequests = new BlockingCollection<Pair<IntervalBorder, bool>>(new ConcurrentQueue<Pair<IntervalBorder, bool>>());

    readonly ILogger myLogger = Logger.GetLogger<IntervalsStorageWriter>();

    public IntervalsStorageWriter(Lifetime lifetime, DebugIntervalsStorage storage, ReaderWriterLockSlim storageLock)
    {
      myStorage = storage;
      myStorageLock = storageLock;

      var cancellationToken = lifetime.ToCancellationToken();
      // LongRunning asks for a dedicated thread. The token is cancelled when the lifetime ends.
      Task.Factory.StartNew(() => ProcessRequests(lifetime, storage, cancellationToken), cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
    }

    public void IntervalOpened(IntervalBorder border)
    {
      // After CompleteAdding has been called, new borders are dropped without error.
      if (myRequests.IsAddingCompleted)
        return;
      myRequests.TryAdd(Pair.Of(border, true));
    }

    public void IntervalClosed(IntervalBorder border)
    {
      if (myRequests.IsAddingCompleted)
        return;
      myRequests.TryAdd(Pair.Of(border, false));
    }

    public void CleanBefore(long time)
    {
      using (myStorageLock.UsingWriteLock())
        myStorage.CleanBefore(time);
    }

    public void Reset()
    {
      using (myStorageLock.UsingWriteLock())
        myStorage.Reset();
    }

    void ProcessRequests(Lifetime lifetime, DebugIntervalsStorage storage, CancellationToken cancellationToken)
    {
      try
      {
        var batch = new Pair<IntervalBorder, bool>[BATCH_SIZE];
        // If the lifetime ends while the task is waiting in TryTake, the cancellation surfaces as
        // an exception that the catch below handles.
        while (lifetime.IsAlive)
        {
          var count = FillBatchToProcess(batch, cancellationToken);
          myLogger.WhenTrace()?.Log($"Processing batch of size {count}");
          ProcessBatch(storage, count, batch);
        }
      }
      catch (Exception e)
      {
        myLogger.Error(e, "Exception during intervals processing");
        // Stops further queuing, because nothing consumes the queue after this loop exits.
        myRequests.CompleteAdding();
      }
    }

    void ProcessBatch(DebugIntervalsStorage storage, int batchSize, Pair<IntervalBorder, bool>[] batch)
    {
      // One write lock covers the whole batch, so a reader sees either none or all of it.
      using (myStorageLock.UsingWriteLock())
        for (var i = 0; i < batchSize; i++)
        {
          var (border, isOpened) = batch[i];
          if (isOpened)
            storage.ProcessIntervalOpened(border);
          else
            storage.ProcessIntervalClosed(border);
        }
    }

    int FillBatchToProcess(Pair<IntervalBorder, bool>[] batch, CancellationToken cancellationToken)
    {
      if (batch.Length == 0)
        return 0;

      // Blocks until a request arrives or the token is cancelled.
      if (!myRequests.TryTake(out var intervalInfo, Timeout.Infinite, cancellationToken))
        return 0;

      var counter = 0;
      batch[counter++] = intervalInfo;

      while (true)
      {
        // Takes more requests only while they are already queued and the array has room; e.g. with
        // 45 pending, the batches are 30 and then 15.
        if (counter >= batch.Length ||!myRequests.TryTake(out intervalInfo))
          break;

        batch[counter++] = intervalInfo;
      }

      return counter;
    }
  }

}
