/*
 * Attaches to a running .NET process by pid through a ClrMD DataTarget, walks the managed stack of
 * every alive thread, and sorts threads into empty, runaway, well-known and useful ones. Only the
 * useful stacks are returned as frame strings; the other kinds are counted. When a 32-bit host is
 * required, the work runs there and the serialized result is read back. An optional per-pid cache,
 * keyed by process start time, stores the CLR module's image base, file name and flavor so ClrInfo
 * can be built without asking the target for its CLR versions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.ClrStack.Model.Worker;
using JetBrains.Collections;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Reflection;
using JetBrains.Rider.Model.ClrStackWorker;
using JetBrains.Serialization;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Collections;
using Microsoft.Diagnostics.Runtime;
using ClrThread = Microsoft.Diagnostics.Runtime.ClrThread;

namespace JetBrains.ClrStack.Worker;

internal static class StackTracesCollector
{
  private const int ourInitialSizesForEnumeration = 100;
  private const int ourMaxNumberOfSamplesTheSameStackPointer = 10;
  private const int ourMaxNumberOfFrames = 20000;

  /// <summary>
  /// Lazy, so the dictionary and its pruning loop start only on first cache use. Every hour it
  /// iterates a snapshot, which allows removal during iteration. An entry survives only if the pid
  /// still resolves to a process with the same start time. A lookup that throws, for example for an
  /// exited process, drops the entry.
  /// </summary>
  private static readonly Lazy<ConcurrentDictionary<int, PerProcessCache>> ourMyCache = new(() =>
  {
    var dictionary = new ConcurrentDictionary<int, PerProcessCache>();

    TaskEx.NoAwait(Task.Run(async () =>
    {
      while (true)
      {
        await Task.Delay(1.Hour());
        foreach (var (pid, info) in dictionary.ToArray())
        {
          try
          {
            if (Process.GetProcessById(pid).StartTime == info.StartTime)
              continue;
          }
          catch
          {
            /*ignore*/
          }

          dictionary.Remove(pid, out _);
        }
      }
    }));
    return dictionary;
  });

  /// <summary>
  /// The 32-bit path never touches the cache; only the in-process path honours useCache.
  /// </summary>
  public static CollectStackTracesResult CollectStackTracesSync(Lifetime outerLifetime, ExecuteOptions options, bool useCache)
  {
    if (RunProcessHelper.ShouldRun32BitProcess(options.Pid)) {
      return RunProcessHelper.ExecuteIn32BitProcessAndGetResult(outerLifetime, options,
        reader => CollectStackTracesResult.Read(new SerializationCtx(new Serializers(), null), reader));
    }
    return CollectStackTracesSyncInternal(outerLifetime, options, useCache);
  }

  private static CollectStackTracesResult CollectStackTracesSyncInternal(Lifetime outerLifetime, ExecuteOptions options, bool useCache)
  {
    // The nested lifetime owns the attached target, which is registered on its termination, so the
    // target is released when this method returns.
    using var nested = outerLifetime.CreateNested();
    nested.TerminationTimeoutKind = LifetimeTerminationTimeoutKind.Long;

    int timeoutMs = options.TimeoutMs ?? int.MaxValue;
    // A null timeout becomes int.MaxValue milliseconds, roughly 24.8 days, so in practice there is
    // no limit. The timed lifetime is what the frame enumeration checks.
    var lifetime = nested.Lifetime.CreateTerminatedAfter(timeoutMs.Milliseconds());

    // Holds the timed lifetime open while the body runs. If it has already ended, the method fails
    // before attaching.
    using var aliveCookie = lifetime.UsingExecuteIfAlive();
    if (!aliveCookie.Succeed)
      throw new OperationCanceledException(lifetime);

    try
    {
      using var loader = GetClrStackInfo(nested.Lifetime, options, useCache);

      using var runtime = loader.CLRInfo.CreateRuntime();
      var clrThreads = new List<JetBrains.Rider.Model.ClrStackWorker.ClrThread>();
      var totalCountEmptyStacks = 0;
      var totalCountInfinityLoops = 0;
      var totalCountWellKnownThreads = 0;
      foreach (var clrThread in runtime.Threads)
      {
        if (!clrThread.IsAlive)
          continue;
        var (thread, kind) = GetStackTraces(lifetime, options.Suspend, clrThread);
        switch (kind)
        {
          case ClrThreadKind.Empty:
            totalCountEmptyStacks++;
            break;
          case ClrThreadKind.InfinityLoop:
            totalCountInfinityLoops++;
            break;
          case ClrThreadKind.WellKnown:
            totalCountWellKnownThreads++;
            break;
          case ClrThreadKind.Useful:
            clrThreads.Add(thread);
            break;

          default:
            throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
        }
      }

      return new CollectStackTracesResult(Error: null, totalCountWellKnownThreads, totalCountEmptyStacks, totalCountInfinityLoops, clrThreads);
    }
    catch (Exception e) when (e.IsOperationCanceled())
    {
      outerLifetime.ThrowIfNotAlive();
      return new CollectStackTracesResult("Timeout", 0, 0, 0, new List<JetBrains.Rider.Model.ClrStackWorker.ClrThread>());
    }
    catch (Exception e)
    {
      // Any other failure is turned into an error result carrying the exception text, unless the
      // outer lifetime ended.
      outerLifetime.ThrowIfNotAlive();
      Console.Error.WriteLine(e);
      return new CollectStackTracesResult(e.ToString(), 0, 0, 0, new List<JetBrains.Rider.Model.ClrStackWorker.ClrThread>());
    }
  }


  private static StackTracesResult GetStackTraces(Lifetime lifetime, bool suspend, ClrThread clrThread)
  {
    try
    {
      var infinityLoopDetectorStrategy = GetStrategy(suspend);

      // ToArray forces the lazy enumeration inside this try, so an InfinityLoopException from the
      // detector is caught here.
      var stackFrames = EnumerateStackTracesWithInfinityLoopInterruption(lifetime, clrThread, infinityLoopDetectorStrategy).ToArray();
      if (stackFrames.Length == 0)
        return new StackTracesResult(Thread: null, ClrThreadKind.Empty);

      if (ThreadsToFilter.IsWellKnownThread(stackFrames))
        return new StackTracesResult(Thread: null, ClrThreadKind.WellKnown);

      return new StackTracesResult(new JetBrains.Rider.Model.ClrStackWorker.ClrThread(clrThread.ManagedThreadId, stackFrames), ClrThreadKind.Useful);
    } catch (InfinityLoopException) {
      return new StackTracesResult(Thread: null, ClrThreadKind.InfinityLoop);
    }
  }

  /// <summary>
  /// Checks the lifetime on every frame so that a timeout interrupts long walks. Blank frame
  /// strings are skipped, but the strategy still counts them.
  /// </summary>
  private static IEnumerable<string> EnumerateStackTracesWithInfinityLoopInterruption(Lifetime lifetime, ClrThread clrThread, IInfinityLoopDetectorStrategy strategy)
  {
    foreach (var frame in clrThread.EnumerateStackTrace())
    {
      lifetime.ThrowIfNotAlive();

      strategy.CheckAndThrow(frame);

      string s = frame.ToString();
      if (!s.IsNullOrWhitespace())
        yield return s;
    }
  }

  private static DataTarget AttachToProcess(ExecuteOptions options)
  {
    // A snapshot is taken only on Windows; elsewhere the process is attached directly, suspended
    // if requested.
    if (options.CreateSnapshotAndAttach && PlatformUtil.IsRunningUnderWindows)
      return DataTarget.CreateSnapshotAndAttach(options.Pid);
    return DataTarget.AttachToProcess(options.Pid, options.Suspend);
  }

  private enum ClrThreadKind
  {
    Empty,
    InfinityLoop,
    WellKnown,
    Useful
  }

  private sealed class InfinityLoopException : Exception
  {
    public InfinityLoopException() { }
  }

  private interface IInfinityLoopDetectorStrategy
  {
    void CheckAndThrow(ClrStackFrame frame);
  }

  /// <summary>
  /// For a suspended target, a stack pointer seen more than 10 times, or more than 20000 frames in
  /// total, is treated as a looping walk. For example, the 11th frame at the same pointer throws.
  /// The count is checked before it is stored.
  /// </summary>
  private sealed class SuspendChecker : IInfinityLoopDetectorStrategy
  {
    private int myTotalCount;
    private readonly Dictionary<ulong, int> myPointerToCount = new(ourInitialSizesForEnumeration);

    public void CheckAndThrow(ClrStackFrame frame)
    {
      var count = myPointerToCount.GetValueOrDefault(frame.StackPointer) + 1;
      if (count > ourMaxNumberOfSamplesTheSameStackPointer || ++myTotalCount > ourMaxNumberOfFrames)
        throw new InfinityLoopException();

      myPointerToCount[frame.StackPointer] = count;
    }
  }

  /// <summary>
  /// Without suspension only the 20000-frame total cap applies.
  /// </summary>
  private sealed class NonSuspendChecker : IInfinityLoopDetectorStrategy
  {
    private int myTotalCount;

    public void CheckAndThrow(ClrStackFrame frame)
    {
      if (++myTotalCount > ourMaxNumberOfFrames)
        throw new InfinityLoopException();
    }
  }

  private sealed class ClrStackInfo : IDisposable
  {
    private DataTarget? myTarget;

    public ClrStackInfo(DataTarget target, ClrInfo clrInfo)
    {
      CLRInfo = clrInfo;
      myTarget = target;
    }

    public ClrInfo CLRInfo { get; }

    public void Dispose()
    {
      // Exchange target to null immediately, preventing concurrent instances from double disposing
      Interlocked.Exchange(ref myTarget, null)?.Dispose();
    }
  }

  private record struct StackTracesResult([CanBeNull] JetBrains.Rider.Model.ClrStackWorker.ClrThread Thread, ClrThreadKind Kind);

  /// <summary>
  /// StartTime tells a reused pid apart from the process the entry was made for.
  /// </summary>
  private record PerProcessCache(ulong ImageBase, string FileName, ClrFlavor Flavor, DateTime StartTime);

  private static IInfinityLoopDetectorStrategy GetStrategy(bool suspend)
  {
    return suspend ? new SuspendChecker() : new NonSuspendChecker();
  }

  private static ClrStackInfo GetClrStackInfo(Lifetime defLifetime, ExecuteOptions options, bool useCache)
  {
    var cache = useCache ? GetOrCreateCache(options) : null;
    var target = AttachToProcess(options);
    try
    {
      ClrInfo clrInfo;
      ClrStackInfo stackInfo;
      if (cache != null)
      {
        // Builds module info from the cached image base and file name instead of scanning the
        // target.
        var moduleInfo = ModuleInfo.TryCreate(target.DataReader, cache.ImageBase, cache.FileName);
        // Takes the single ClrInfo constructor, public or not, by reflection. Single throws if the
        // count is not exactly one.
        var cci = typeof(ClrInfo).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Single();
        clrInfo = (ClrInfo)cci.Invoke(new object[] { target, cache.Flavor, moduleInfo!, 0UL })!;
        // Replaces the target's private _clrs with a one-element array holding this ClrInfo, so
        // the target reports the cached CLR.
        target.SetDynamicFieldOrProperty("_clrs", ImmutableArray.Create<ClrInfo>().Add(clrInfo));
        stackInfo = new ClrStackInfo(target, clrInfo);
      }
      else
      {
        clrInfo = GetFirstClrVersion(target);
        stackInfo = new ClrStackInfo(target, clrInfo);
      }

      // If the lifetime has already ended, the registration fails, so the info is disposed at once
      // and cancellation is thrown.
      if (!defLifetime.TryOnTermination(stackInfo.Dispose))
      {
        stackInfo.Dispose();
        throw new LifetimeCanceledException(defLifetime);
      }

      return stackInfo;
    }
    catch
    {
      // Releases the attachment on any failure before rethrowing.
      target.Dispose();
      throw;
    }
  }

  private static PerProcessCache GetOrCreateCache(ExecuteOptions options)
  {
    var process = Process.GetProcessById(options.Pid);
    var startTime = process.StartTime;
    var cache = ourMyCache.Value;
    // A matching start time returns the cached entry. A different start time means the pid now
    // belongs to another process, so the entry is removed and rebuilt.
    if (cache.TryGetValue(options.Pid, out var existingValue))
    {
      if (process.StartTime != existingValue.StartTime)
      {
        cache.Remove(options.Pid, out _);
      }
      else
      {
        return existingValue;
      }
    }

    // A separate, non-suspending attach used only to read CLR module data. It is disposed when
    // this method returns.
    using var target = AttachToProcess(options with { Suspend = false });

    var version = GetFirstClrVersion(target);
    var cacheLocal = new PerProcessCache(version.ModuleInfo.ImageBase, version.ModuleInfo.FileName, version.Flavor, startTime);
    cache[options.Pid] = cacheLocal;
    return cacheLocal;
  }

  private static ClrInfo GetFirstClrVersion(DataTarget target)
  {
    // Uses the first CLR found. A process with no CLR raises an exception, which the caller
    // reports as an error result.
    return target.ClrVersions.FirstOrDefault() ?? throw new Exception("CLR not found in process");
  }
}
