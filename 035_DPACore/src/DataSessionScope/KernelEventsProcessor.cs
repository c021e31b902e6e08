/*
 * Merges three kernel event streams read from memory-mapped sections into per-thread sampling
 * intervals, in timestamp order, and fires each interval through myClrEvents.OnSortedSampling. The
 * three streams are stack walks, profiling sample interrupts, and thread context-switch or ready
 * events. ReadEvent keeps one unprocessed event per stream and processes the heads holding the
 * smallest timestamp, but only once all three heads are present. Each sample or thread event
 * becomes an expand on that thread's CurrentSampleState. The expand closes the interval opened by
 * the previous one and reports it with the call stack attached in between and the thread state the
 * previous expand set. Ticks that do not advance are pushed forward, so each thread's reported
 * intervals keep increasing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BeatyBit.Armature;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Timeline.EventLog.Interface;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Sampling;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.DataCollector.Dal.V2.Kernel;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using JetBrains.Lifetimes;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.MSNT_SystemTrace.V16;
using JetBrains.DotTrace.Features.Processing.Timeline.Layers.Base;
using JetBrains.DotTrace.Features.Processing.Timeline.V2;
using JetBrains.DotTrace.Features.Processing.Timeline.V2.EventCSwitch;
using ThreadState = JetBrains.DotTrace.Features.Processing.Timeline.V2.ThreadState;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataSessionScope
{
  [UsedImplicitly]
  public class KernelEventsProcessor
  {
    private readonly IClrEvents myClrEvents;
    private readonly CallstackStatistics myStatistics;

    /// <summary>
    /// Caps how many ReadEvent steps one ReadEvents call performs before handing control back with
    /// MoreEvents.
    /// </summary>
    private const int EventsPerTask = 1000;

    /// <summary>
    /// One reader per memory-mapped section; all three are bound to the lifetime passed to the
    /// constructor.
    /// </summary>
    private readonly SectionParserStreamReader<OneEventBuffer, Parser> myKernelCallStacksReader;
    private readonly SectionParserStreamReader<OneEventBuffer, Parser> myKernelPerfInfoReader;
    private readonly SectionParserStreamReader<OneEventBuffer, Parser> myKernelThreadReader;

    /// <summary>
    /// Head of each stream: parsed but not yet processed. Null means ReadEvent must pull the next
    /// event from the matching reader; a held head is kept across calls until its timestamp is the
    /// smallest.
    /// </summary>
    private EventWithTimestamp<PerfInfo>? myLastParsedPerfInfo = null;
    private EventWithTimestamp<ThreadsInfo>? myLastParsedThreadInfo = null;
    private EventWithTimestamp<CallStack>? myLastParsedKernelCallStack = null;

    /// <summary>
    /// Per-thread interval state, created on the first event for a thread and kept for the
    /// processor's whole life.
    /// </summary>
    private readonly Dictionary<ThreadId, CurrentSampleState> myCurrentSampleStates = new();

    public KernelEventsProcessor(
      MediatorSessionId mediatorSessionId,
      [NotNull] IClrEvents clrEvents,
      [Inject(TimelineSectionTypes.CallTreeKernel)]
      IMemoryMappedSection kernelCallStacksSection,
      [Inject(TimelineSectionTypes.PerfInfoKernel)]
      IMemoryMappedSection kernelPerfInfoSection,
      [Inject(TimelineSectionTypes.ThreadPerformanceKernel)]
      IMemoryMappedSection kernelThreadSection,
      [NotNull] CallstackStatistics statistics,
      Lifetime lifetime)
    {
      myClrEvents = clrEvents ?? throw new ArgumentNullException(nameof(clrEvents));
      myStatistics = statistics ?? throw new ArgumentNullException(nameof(statistics));

      myKernelCallStacksReader = new SectionParserStreamReader<OneEventBuffer, Parser>(lifetime, kernelCallStacksSection);
      myKernelPerfInfoReader = new SectionParserStreamReader<OneEventBuffer, Parser>(lifetime, kernelPerfInfoSection);
      myKernelThreadReader = new SectionParserStreamReader<OneEventBuffer, Parser>(lifetime, kernelThreadSection);
    }

    /// <summary>
    /// Stops early on NoEvents or Finished from ReadEvent. Cancellation or reaching EventsPerTask
    /// returns MoreEvents, telling the caller to call again rather than signalling an error.
    /// </summary>
    public SectionReadStatus ReadEvents(CancellationToken cancellationToken, ulong timestampToRead)
    {
      var processed = 0;
      while (processed < EventsPerTask && !cancellationToken.IsCancellationRequested)
        switch (ReadEvent(timestampToRead))
        {
          case SectionReadStatus.NoEvents:
            return SectionReadStatus.NoEvents;
          case SectionReadStatus.Finished:
            return SectionReadStatus.Finished;
          case SectionReadStatus.MoreEvents:
          default:
            processed++;
            break;
        }

      return SectionReadStatus.MoreEvents;
    }
    
    private CurrentSampleState GetOrCreateSampleState(ThreadId threadId)
    {
      if (!myCurrentSampleStates.TryGetValue(threadId, out var currentSampleState))
        myCurrentSampleStates.Add(threadId, currentSampleState = new CurrentSampleState());

      return currentSampleState;
    }

    /// <summary>
    /// Fills each empty head, then processes the earliest heads. The stack stream accepts only
    /// StackWalk and the perf stream only sample events; any other id throws. The thread stream
    /// skips start, rundown-start and end events and keeps reading. If any stream has no head,
    /// nothing is processed and NoEvents is returned, even if the other heads are ready.
    /// </summary>
    private SectionReadStatus ReadEvent(ulong timestampToRead)
    {
      while (!myLastParsedKernelCallStack.HasValue && myKernelCallStacksReader.TryReadNextEvent())
        switch (myKernelCallStacksReader.Buffer.EventId)
        {
          case EventId.StackWalk:
          {
            var threadId = myKernelCallStacksReader.Buffer.SystemData.ThreadId;
            var timestamp = myKernelCallStacksReader.Buffer.StackWalk.TargetTimeStamp;
            var callTreeIndex = CallTreeNode.GetNodeIndex(myKernelCallStacksReader.Buffer.StackWalk.CallTreePtr);

            ourLogger.Trace("StackWalk tick: {0}, tid: {1}, callTree: {2}", timestamp, threadId, callTreeIndex);
            myLastParsedKernelCallStack = new EventWithTimestamp<CallStack>(new CallStack(threadId, callTreeIndex), timestamp);
            break;
          }
          default:
            throw new ArgumentOutOfRangeException();
        }

      while (!myLastParsedPerfInfo.HasValue && myKernelPerfInfoReader.TryReadNextEvent())
        switch (myKernelPerfInfoReader.Buffer.EventId)
        {
          case EventId.PerfInfoSampleProfId49V2:
          {
            var threadId = myKernelPerfInfoReader.Buffer.SystemData.ThreadId;
            var timestamp = myKernelPerfInfoReader.Buffer.SystemData.Tick;

            ourLogger.Trace("PerfInfo tick: {0}, tid: {1}", timestamp, threadId);
            myLastParsedPerfInfo = new EventWithTimestamp<PerfInfo>(new PerfInfo(threadId), timestamp);
            break;
          }
          default:
            throw new ArgumentOutOfRangeException();
        }

      while (!myLastParsedThreadInfo.HasValue && myKernelThreadReader.TryReadNextEvent())
        switch (myKernelThreadReader.Buffer.EventId)
        {
          case EventId.ThreadCSwitchId83V4:
          {
            var timestamp = myKernelThreadReader.Buffer.SystemData.Tick;
            var threadCSwitch = myKernelThreadReader.Buffer.ThreadCSwitchId83V4;

            ourLogger.Trace("ThreadCSwitch tick: {0}, newTid: {1}, oldTid: {2} oldReason: {3}, oldState: {4}, coreId: {5}", timestamp, threadCSwitch.NewThreadId, threadCSwitch.OldThreadId, (Reason)threadCSwitch.OldThreadWaitReason, (State)threadCSwitch.OldThreadState, threadCSwitch.CoreId);
            myLastParsedThreadInfo = new EventWithTimestamp<ThreadsInfo>(new CSwitch(threadCSwitch.CoreId, threadCSwitch.NewThreadId, threadCSwitch.OldThreadId, threadCSwitch.OldThreadWaitReason, threadCSwitch.OldThreadState), timestamp);
            break;
          }
          case EventId.ThreadReadyThreadId84V2:
          {
            var timestamp = myKernelThreadReader.Buffer.SystemData.Tick;
            var tid = myKernelThreadReader.Buffer.ThreadReadyThreadId84V2.TThreadId;

            ourLogger.Trace("ThreadReadyThread tick: {0}, tid: {1}", timestamp, tid);
            myLastParsedThreadInfo = new EventWithTimestamp<ThreadsInfo>(new ThreadReady(tid), timestamp);
            break;
          }
          case EventId.ThreadStartId78V3:
          case EventId.ThreadDCStartId68V3:
          case EventId.ThreadEndId73V3:
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }

      if (myLastParsedKernelCallStack.HasValue && myLastParsedPerfInfo.HasValue && myLastParsedThreadInfo.HasValue)
      {
        var minTimestamp = Math.Min(myLastParsedPerfInfo.Value.Timestamp, myLastParsedThreadInfo.Value.Timestamp);
        minTimestamp = Math.Min(minTimestamp, myLastParsedKernelCallStack.Value.Timestamp);
        // Heads past the requested limit are kept, not consumed, so a later call with a larger
        // limit picks them up.
        if(minTimestamp > timestampToRead)
          return SectionReadStatus.NoEvents;

        // Every head equal to the minimum is processed, in the order sample, thread info, stack
        // walk. For example, with a sample and a switch at 100, a stack at 105 and a limit of 200,
        // the first two are handled and the stack waits. Running the sample before the stack lets
        // a stack walk stamped with the same tick match the OriginalTimestamp that the sample has
        // just set.
        if (minTimestamp == myLastParsedPerfInfo.Value.Timestamp)
          ProcessPerfInfo(ref myLastParsedPerfInfo);
        
        if (minTimestamp == myLastParsedThreadInfo.Value.Timestamp)
          ProcessThreadInfo(ref myLastParsedThreadInfo);
        
        if (minTimestamp == myLastParsedKernelCallStack.Value.Timestamp)
          ProcessCallStack(ref myLastParsedKernelCallStack);

        return SectionReadStatus.MoreEvents;
      }

      return SectionReadStatus.NoEvents;
    }

    /// <summary>
    /// A ThreadReady becomes ItemStop on the readied thread. For a context switch, the outgoing
    /// thread gets SyncCallStop if terminated or WaitingLocks if waiting. Otherwise it gets
    /// WaitThread, unless it is switched straight back in (old equals new). The incoming thread
    /// then gets WaitUnlocks. A zero thread id is never given an expand. The head is cleared first,
    /// so the stream advances even if processing throws.
    /// </summary>
    private void ProcessThreadInfo(ref EventWithTimestamp<ThreadsInfo>? info)
    {
      var (threadInfo, timestamp) = info!.Value;
      info = null;

      if (threadInfo.ThreadReady is { } threadReady)
      {
        var tid = (ThreadId)threadReady.ThreadId;
        AddExpand(tid, timestamp, CallStackSample.Expand.ItemStop);
      }
      else if (threadInfo.CSwitch is { } cSwitch)
      {
        var oldTid = (ThreadId)cSwitch.OldThreadId;
        var newTid = (ThreadId)cSwitch.NewThreadId;

        if (oldTid != ThreadId.Zero)
          switch ((State) cSwitch.OldThreadState)
          {
            case State.Terminated:
              AddExpand(oldTid, timestamp, CallStackSample.Expand.SyncCallStop);
              break;

            case State.Waiting:
              AddExpand(oldTid, timestamp, CallStackSample.Expand.WaitingLocks);
              break;
            default:
              if(oldTid != newTid)
                AddExpand(oldTid, timestamp, CallStackSample.Expand.WaitThread);
              break;
          }

        if (newTid != ThreadId.Zero)
          AddExpand(newTid, timestamp, CallStackSample.Expand.WaitUnlocks);
      } 
      else
        throw new InvalidOperationException();
    }

    /// <summary>
    /// The stack walk's target timestamp must equal the thread's unadjusted OriginalTimestamp, that
    /// is, the tick of its last expand. Only then is it attached and reported when the next expand
    /// closes the interval; otherwise it is counted as missing. A thread seen here first gets a
    /// state with OriginalTimestamp 0, which never matches.
    /// </summary>
    private void ProcessCallStack(ref EventWithTimestamp<CallStack>? info)
    {
      var (callStack, timestamp) = info!.Value;
      var currentSampleState = GetOrCreateSampleState((ThreadId)callStack.ThreadId);

      if (currentSampleState.OriginalTimestamp == timestamp)
      {
        currentSampleState.AttachedCallStack = callStack.CallTreeId;
        myStatistics.ReportCallStack(callStack.CallTreeId);
      }
      else
        myStatistics.ReportMissingCallStack(callStack.CallTreeId);

      info = null;
    }

    /// <summary>
    /// A profiling sample closes the thread's current interval as SyncCallStart and leaves the
    /// thread state unchanged.
    /// </summary>
    private void ProcessPerfInfo(ref EventWithTimestamp<PerfInfo>? info)
    {
      var (perfInfo, timestamp) = info!.Value;
      var tid = (ThreadId)perfInfo.ThreadId;
      
      AddExpand(tid, timestamp, CallStackSample.Expand.SyncCallStart);
      info = null;
    }

    /// <summary>
    /// The pending timestamp is set first, and it throws if it lies before the last original tick.
    /// If the thread already had an expand (nonzero OriginalTimestamp), the interval since that
    /// expand is reported in a shape chosen by the previous expand type. Only afterwards are the
    /// types, stack and state moved on to the new expand. A first expand reports nothing.
    /// </summary>
    private void AddExpand(ThreadId threadId, ulong timestamp, CallStackSample.Expand expandType)
    {
      var setPreviousCallStack = false;
      var currentSampleState = GetOrCreateSampleState(threadId);
      currentSampleState.SetNextTimestamp(timestamp);
      if (currentSampleState.IsValid())
        switch (currentSampleState.ExpandType)
        {
          // A one-tick interval carries the stack attached since the start, and the rest runs to
          // the new tick with PreviousCallStack. For example, previous at 100 and new at 150 gives
          // 100–101 with the attached stack, then 101–150.
          case CallStackSample.Expand.ItemStart:
          case CallStackSample.Expand.StartThread:
          {
            var (start, end) = currentSampleState.InsertFakeRange();
            ReportSample(start, end, threadId, currentSampleState.AttachedCallStack, currentSampleState.ThreadState);
            ReportSample(currentSampleState.Timestamp, currentSampleState.AdjustNextTimestamp(), threadId, currentSampleState.PreviousCallStack, currentSampleState.ThreadState);
            break;
          }
          case CallStackSample.Expand.ItemStop:
          {
            ReportSample(currentSampleState.Timestamp, currentSampleState.AdjustNextTimestamp(), threadId, currentSampleState.AttachedCallStack, currentSampleState.ThreadState);
            break;
          }
          // Reports the whole interval with the attached stack and remembers that stack as
          // PreviousCallStack.
          case CallStackSample.Expand.SyncCallStart:
          case CallStackSample.Expand.WaitThread:
          case CallStackSample.Expand.SyncCallStop:
          {
            ReportSample(currentSampleState.Timestamp, currentSampleState.AdjustNextTimestamp(), threadId, currentSampleState.AttachedCallStack, currentSampleState.ThreadState);
            setPreviousCallStack = true;
            break;
          }
          // After a wait, only a one-tick interval is reported when the thread is switched in. The
          // time after that tick is saved so the next expand can report the blocked span. Any
          // other following expand reports the full interval normally.
          case CallStackSample.Expand.WaitingLocks:
          {
            if (expandType == CallStackSample.Expand.WaitUnlocks)
            {
              var (start, end) = currentSampleState.InsertFakeRange();
              ReportSample(start, end, threadId, currentSampleState.AttachedCallStack, currentSampleState.ThreadState);
              currentSampleState.PostponedWaitingTime = currentSampleState.Timestamp;
            }
            else
              ReportSample(currentSampleState.Timestamp, currentSampleState.AdjustNextTimestamp(), threadId, currentSampleState.AttachedCallStack, currentSampleState.ThreadState);

            break;
          }
          // Continuing the example: WaitingLocks at 100, WaitUnlocks at 200, next expand at 250.
          // The call at 200 reports 100–101 and saves 101. At 250 this case reports 101–200 as
          // BlockedOnMonitor, then 200–250 in the Runnable state.
          case CallStackSample.Expand.WaitUnlocks:
          {
            if (currentSampleState.PreviousExpandType == CallStackSample.Expand.WaitingLocks)
              ReportSample(currentSampleState.PostponedWaitingTime, currentSampleState.Timestamp, threadId, currentSampleState.AttachedCallStack, ThreadState.BlockedOnMonitor);

            ReportSample(currentSampleState.Timestamp, currentSampleState.AdjustNextTimestamp(), threadId, currentSampleState.AttachedCallStack, currentSampleState.ThreadState);
            setPreviousCallStack = true;
            break;
          }
          default:
            throw new ArgumentOutOfRangeException(nameof(expandType), expandType, null);
        }

      // PreviousExpandType must be read before ExpandType is overwritten. FinishNextTimestamp then
      // makes the pending, possibly adjusted, tick the current one.
      currentSampleState.PreviousExpandType = currentSampleState.ExpandType;
      if (setPreviousCallStack) 
        currentSampleState.PreviousCallStack = currentSampleState.AttachedCallStack;
      
      currentSampleState.ExpandType = expandType;
      currentSampleState.FinishNextTimestamp();

      // An attached stack belongs only to the interval just closed; the next one needs a new
      // matching stack walk.
      currentSampleState.AttachedCallStack = 0;
      // Sets the state that the next reported interval will carry. ItemStop moves to Waiting only
      // from Unknown or BlockedOnMonitor. Sample and start types return early and keep the state;
      // a default branch placed before cases still matches only unlisted values.
      switch (expandType)
      {
        case CallStackSample.Expand.ItemStop:
          if (currentSampleState.ThreadState is ThreadState.Unknown or ThreadState.BlockedOnMonitor)
            currentSampleState.ThreadState = ThreadState.Waiting;
          break;

        case CallStackSample.Expand.WaitingLocks:
          currentSampleState.ThreadState = ThreadState.BlockedOnMonitor;
          break;

        case CallStackSample.Expand.WaitUnlocks:
          currentSampleState.ThreadState = ThreadState.Runnable;
          break;

        case CallStackSample.Expand.SyncCallStop:
          currentSampleState.ThreadState = ThreadState.Terminated;
          break;

        case CallStackSample.Expand.WaitThread:
          currentSampleState.ThreadState = ThreadState.Waiting;
          break;
        
        default:
          throw new ArgumentOutOfRangeException(nameof(expandType), expandType, null);

        case CallStackSample.Expand.ItemStart:
        case CallStackSample.Expand.StartThread:
        case CallStackSample.Expand.SyncCallStart:
          return;
      }
    }

    /// <summary>
    /// Each call fires one interval event synchronously to OnSortedSampling subscribers.
    /// </summary>
    private void ReportSample(ulong startTime, ulong endTime, ThreadId threadId, int callStack, ThreadState threadState)
    {
      myClrEvents.OnSortedSampling.Fire(new SamplingInfo(threadId, startTime, endTime, callStack, threadState));
    }

    private static readonly ILogger ourLogger = Logger.GetLogger<KernelEventsProcessor>();

    /// <summary>
    /// Holds exactly one of CSwitch or ThreadReady, chosen by the constructor. The implicit
    /// conversions let either be passed where a ThreadsInfo is expected; converting back to the
    /// wrong kind throws. A default instance has both null, which ProcessThreadInfo rejects.
    /// </summary>
    private struct ThreadsInfo
    {
      public readonly CSwitch? CSwitch;
      public readonly ThreadReady? ThreadReady;

      public ThreadsInfo(CSwitch cSwitch)
      {
        ThreadReady = null;
        CSwitch = cSwitch;
      }

      public ThreadsInfo(ThreadReady threadReady)
      {
        CSwitch = null;
        ThreadReady = threadReady;
      }

      public static implicit operator ThreadsInfo(CSwitch a) => new(a);
      
      public static implicit operator ThreadsInfo(ThreadReady b) => new(b);
      
      public static implicit operator CSwitch(ThreadsInfo i) => i.CSwitch ?? throw new InvalidOperationException(nameof(CSwitch));
      
      public static implicit operator ThreadReady(ThreadsInfo i) => i.ThreadReady ?? throw new InvalidOperationException(nameof(ThreadReady));
    }

    /// <summary>
    /// The current position is OriginalTimestamp plus myAddedTime extra ticks. The next position is
    /// staged by SetNextTimestamp, optionally shifted by AdjustNextTimestamp, and committed by
    /// FinishNextTimestamp. OriginalTimestamp 0 means no expand has happened yet.
    /// </summary>
    private record CurrentSampleState
    {
      private ulong myNextOriginalTimestamp;
      private uint myNextAddedTime;

      public ulong OriginalTimestamp { get; private set; }
      private uint myAddedTime;

      public ulong Timestamp => OriginalTimestamp + myAddedTime;

      public CallStackSample.Expand ExpandType;
      public int AttachedCallStack;
      public int PreviousCallStack;
      public ThreadState ThreadState;
      public ulong PostponedWaitingTime;
      public CallStackSample.Expand PreviousExpandType;


      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public bool IsValid() => OriginalTimestamp != 0;

      /// <summary>
      /// Returns the end of the interval being closed. If the staged tick is not after the current
      /// Timestamp, ticks are added so the end becomes Timestamp + 1. For example, with current 100
      /// + 1 and next 100, the added time is 2 and 102 is returned. It throws if called before
      /// staging or twice per expand.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public ulong AdjustNextTimestamp()
      {
        if (myNextOriginalTimestamp == 0)
          throw new InvalidOperationException("The next timestamp wasn't set");

        if (myNextAddedTime != 0)
          throw new InvalidOperationException("The time has already been ajusted");

        if (myNextOriginalTimestamp <= Timestamp)
        {
          myNextAddedTime = (uint)(Timestamp + 1 - myNextOriginalTimestamp);
          ourLogger.Trace("The next timestamp is need to be adjusted: LastTimestamp {0} + {1}, NextTimestamp: {2} + {3}", OriginalTimestamp, myAddedTime, myNextOriginalTimestamp, myNextAddedTime);
        }

        return myNextOriginalTimestamp + myNextAddedTime;
      }
      
      /// <summary>
      /// Advances the current Timestamp by one tick and returns the old and new values.
      /// OriginalTimestamp is left alone, so stack-walk matching is unaffected.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public (ulong start, ulong end) InsertFakeRange()
      {
        var start = Timestamp;
        myAddedTime++;
        var end = Timestamp;

        return (start, end);
      }

      /// <summary>
      /// Commits the staged tick and clears the staging fields, so the next AdjustNextTimestamp
      /// needs a new SetNextTimestamp.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public void FinishNextTimestamp()
      {
        OriginalTimestamp = myNextOriginalTimestamp;
        myAddedTime = myNextAddedTime;
        myNextOriginalTimestamp = 0;
        myNextAddedTime = 0;
      }

      /// <summary>
      /// The order check uses OriginalTimestamp, not the adjusted Timestamp. A tick equal to the
      /// last original is therefore accepted and later shifted by AdjustNextTimestamp.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public void SetNextTimestamp(ulong timestamp)
      {
        if (timestamp < OriginalTimestamp)
          throw new InvalidOperationException($"Invalid events order {timestamp} after {OriginalTimestamp} (delta: {OriginalTimestamp - timestamp})");

        myNextOriginalTimestamp = timestamp;
        myNextAddedTime = 0;
      }
    }
  }
}
