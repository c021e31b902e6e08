/*
 * Attributes waiting samples to the method of the first user-code frame in their call stack and
 * ranks those methods by accumulated time. SessionStarted must run first, because it creates the
 * root payload that every hotspot payload is created under. Sampling then checks that each
 * thread's samples follow one another without gaps, resolves and caches the stack's method, and
 * appends the sample to that method's payload. GetHotSpots reads the same payloads under the same
 * lock as Sampling.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Sampling;
using DPA.Core.DataSessionScope;
using DPA.Core.Session.Metadata;
using JetBrains.Common.Timeline.EventLog.Interface;
using JetBrains.DotTrace.Features.Processing.Timeline.V2;

namespace DPA.Monitoring.Services.EventHandlers
{
  public class PayloadCalculator
  {
    private readonly ICallTree                     myDataSessionCallTree;
    private readonly CallstackStatistics           myStatistics;
    private readonly bool                          myCalculateWaitingTimeOnMainThread;
    /// <summary>
    /// Caches one entry per call tree index, including -1 for stacks with no user-code frame, so
    /// each stack is resolved only once.
    /// </summary>
    private readonly Dictionary<int, int>          myCallTreeIndexToId = new Dictionary<int, int>();
    private readonly Dictionary<int, HotspotsPayload> myHotSpots         = new Dictionary<int, HotspotsPayload>();
    private readonly Dictionary<ThreadId, SamplingInfo> myLastSamplings     = new Dictionary<ThreadId, SamplingInfo>();
    private readonly HashSet<ThreadId>             myMainThreads       = new HashSet<ThreadId>();
    private readonly List<Tuple<int, HotspotsPayload>> myCachedList        = new List<Tuple<int, HotspotsPayload>>();
    private readonly object myLockObject = new object();

    private          ulong          myMaxSeenTick;
    private          HotspotsPayload myRootPayload;

    public PayloadCalculator(ICallTree dataSessionCallTree, CallstackStatistics statistics, bool calculateWaitingTimeOnMainThread = false)
    {
      myDataSessionCallTree = dataSessionCallTree;
      myStatistics = statistics;
      myCalculateWaitingTimeOnMainThread = calculateWaitingTimeOnMainThread;
    }

    public void SessionStarted(SessionStarted sessionStarted)
    {
      myRootPayload = new HotspotsPayload(sessionStarted.TimerResolution);
      myStatistics.ReportTimerResolution(sessionStarted.TimerResolution);
    }

    public void Sampling(SamplingInfo sampling)
    {
      if (sampling.StartTime >= sampling.EndTime)
      {
        throw new InvalidOperationException($"Invalid sampling time. Start time {sampling.StartTime}, end time {sampling.EndTime}");
      }
      if (myLastSamplings.TryGetValue(sampling.ThreadId, out var lastSampling))
      {
        if (lastSampling.EndTime != sampling.StartTime)
        {
          throw new InvalidOperationException($"There must be no holes in the sampling. Thread: {sampling.ThreadId}, last sampling end time: {lastSampling.EndTime}, current sampling start time: {sampling.StartTime}");
        }
      }

      // Stored before the call stack checks, so samples without a usable stack still count for the
      // gap check.
      myLastSamplings[sampling.ThreadId] = sampling;

      var callTreeIndex = sampling.CallStack;
      // Indexes of zero or below carry no stack and are ignored.
      if (callTreeIndex <= 0)
      {
        return;
      }

      if (!myCallTreeIndexToId.TryGetValue(callTreeIndex, out var callstackId))
      {
        callstackId = -1;
        var stackTrace = myDataSessionCallTree.ResolveStackTrace(callTreeIndex);
        // Find the first frame in user code, this is typically the cause of the hotspot
        foreach (var frame in stackTrace.StackFrames)
        {
          if (frame.IsUserCode)
          {
            callstackId = frame.ManagedMethodIndex;
            break;
          }
        }
      
        myCallTreeIndexToId[callTreeIndex] = callstackId;
        myStatistics.ReportResolvedTreeIndex(callTreeIndex, callstackId, sampling.ThreadId);
      }

      if (callstackId < 0)
        return;

      // With the flag set, any sample on a reported main thread counts, as do waiting samples on
      // other threads; without it, only waiting samples count.
      if (myCalculateWaitingTimeOnMainThread
        ? myMainThreads.Contains(sampling.ThreadId) || sampling.ThreadState == ThreadState.Waiting
        : sampling.ThreadState == ThreadState.Waiting)
      {
        lock (myLockObject)
        {
          if (!myHotSpots.TryGetValue(callstackId, out var payload))
          {
            myHotSpots.Add(callstackId, payload = myRootPayload.CreateChild());
          }
        
          myStatistics.ReportResolvedHotspotParam(callstackId, sampling.ThreadId, sampling.StartTime, sampling.EndTime, callTreeIndex);
          payload.Append(sampling.StartTime, sampling.EndTime, callTreeIndex);

          // The latest end tick seen becomes the reference that GetHotSpots passes to ClipToRange.
          if (myMaxSeenTick < sampling.EndTime)
            myMaxSeenTick = sampling.EndTime;
        }
      }
    }

    public IReadOnlyCollection<Tuple<int, HotspotsPayload>> GetHotSpots(int maxNumberOfHotSpots, TimeSpan threshold)
    {
      lock (myLockObject)
      {
        // Select is lazy and Take stops after maxNumberOfHotSpots, so only the hotspots returned
        // are clipped: for durations A 3 s, B 1 s and C 5 s, a threshold of 2 s and a count of 1,
        // the result is C alone, and only C is clipped.
        var list = myHotSpots.Where(hotspot => hotspot.Value.Duration >= threshold).Sort((a, b) => b.Value.CompareTo(a.Value))
                                                   .Select(p =>
                                                             {
                                                               p.Value.ClipToRange(myMaxSeenTick);
                                                               return Tuple.Create(p.Key, p.Value);
                                                             }).Take(maxNumberOfHotSpots);
        // The same list object is returned on every call and is cleared and refilled by the next
        // call.
        myCachedList.Clear();
        myCachedList.AddRange(list);
        return myCachedList;
      }
    }

    public void MainThread(MainThreadEvent mainThreadEvent)
    {
      // Only read when the calculator was built with the main-thread flag.
      myMainThreads.Add((ThreadId)mainThreadEvent.ThreadId);
    }
  }
}
