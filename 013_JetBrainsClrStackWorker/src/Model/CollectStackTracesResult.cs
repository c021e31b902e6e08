/*
 * Carries the outcome of a collection: an optional error, three counts of threads left out, and
 * the thread list. Read and Write keep the same field order. The list is written as a count
 * followed by each thread, using ClrThread's own delegates.
 */
using System.Collections.Generic;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.Rider.Model.ClrStackWorker;

/// <summary>
/// The useful threads of a process and how many threads were left out and why; when collection failed,
/// only the error message is set.
/// </summary>
public sealed class CollectStackTracesResult
{
  public CollectStackTracesResult(
    string? Error,
    int numberOrWellKnownThreads,
    int numberOfThreadsWithoutFrames,
    int numberOfThreadsWithDamagedFramePointers,
    List<ClrThread> threads)
  {
    ErrorMessage = Error;
    NumberOrWellKnownThreads = numberOrWellKnownThreads;
    NumberOfThreadsWithoutFrames = numberOfThreadsWithoutFrames;
    NumberOfThreadsWithDamagedFramePointers = numberOfThreadsWithDamagedFramePointers;
    Threads = threads;
  }

  public string? ErrorMessage { get; }

  public int NumberOrWellKnownThreads { get; }

  public int NumberOfThreadsWithoutFrames { get; }

  public int NumberOfThreadsWithDamagedFramePointers { get; }

  public List<ClrThread> Threads { get; }

  public static readonly CtxReadDelegate<CollectStackTracesResult> Read = (ctx, reader) =>
  {
    // The error comes first, ahead of the counts, just as the write side puts it.
    var error = reader.ReadString();
    var wellKnown = reader.ReadInt();
    var withoutFrames = reader.ReadInt();
    var damaged = reader.ReadInt();
    var threads = new List<ClrThread>();
    // The count prefix drives the loop, so a count of 0 or less leaves the list empty.
    for (var count = reader.ReadInt(); count > 0; count--) threads.Add(ClrThread.Read(ctx, reader));
    return new CollectStackTracesResult(error, wellKnown, withoutFrames, damaged, threads);
  };

  public static readonly CtxWriteDelegate<CollectStackTracesResult> Write = (ctx, writer, value) =>
  {
    // The order here must match Read exactly: error, well-known count, count without frames,
    // damaged count, then threads.
    writer.Write(value.ErrorMessage);
    writer.Write(value.NumberOrWellKnownThreads);
    writer.Write(value.NumberOfThreadsWithoutFrames);
    writer.Write(value.NumberOfThreadsWithDamagedFramePointers);
    // Threads must not be null, because Count is read before the loop; a null list fails at this
    // point.
    writer.Write(value.Threads.Count);
    foreach (var thread in value.Threads) ClrThread.Write(ctx, writer, thread);
  };
}
