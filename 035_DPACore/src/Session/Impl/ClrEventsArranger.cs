/*
 * Rearranges timestamped events from a source IClrEvents into a target one in ascending timestamp
 * order. Each incoming event is wrapped in a pooled DelayedEvent and stored in a SortedDictionary
 * keyed by timestamp. A sequence point releases every entry whose key is at or below it.
 * EventsFinished releases everything, logs the received and processed counts and then fires the
 * target's EventsFinished. Signals without timestamps are forwarded as they arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Common.Util;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Collections;
using JetBrains.Util.dataStructures;
using JetBrains.Util.Logging;
using DPA.Core.DataCollector.Dal;

namespace DPA.Core.Session.Impl
{
  [UsedImplicitly]
  public class ClrEventsArranger
  {
    /// <summary>
    /// Hides the payload type so events of different types can share one list per timestamp.
    /// </summary>
    private interface IFireable
    {
      void Fire(ulong timestamp);
    }

    /// <summary>
    /// Holds one buffered payload and a link back to the group that made it, so firing can also
    /// return it to that group's pool.
    /// </summary>
    private class DelayedEvent<T> : IFireable
    {
      private readonly EventGroup<T> myGroup;

      public DelayedEvent(EventGroup<T> group)
      {
        myGroup = group;
      }

      /// <summary>
      /// Allocate overwrites this each time the object comes out of the pool.
      /// </summary>
      public T Data { get; set; }

      public void Fire(ulong timestamp)
      {
        myGroup.Fire(timestamp, this);
      }
    }

    /// <summary>
    /// One group exists per arranged signal pair; it owns the pool, so a DelayedEvent is only ever
    /// reused for the same target signal.
    /// </summary>
    private class EventGroup<T>
    {
      private readonly ISignalWithTimestamp<T> mySignal;
      private readonly ObjectPool<DelayedEvent<T>> myPool;

      public EventGroup(ISignalWithTimestamp<T> signal)
      {
        mySignal = signal;
        // The factory captures this group, so every pooled object fires through it.
        myPool = new ObjectPool<DelayedEvent<T>>(() => new DelayedEvent<T>(this));
      }

      public DelayedEvent<T> Allocate(T t)
      {
        var delayedEvent = myPool.GetObject();
        delayedEvent.Data = t;
        return delayedEvent;
      }

      public void Fire(ulong timestamp, DelayedEvent<T> delayedEvent)
      {
        // Data is read before the object goes back to the pool, because the next Allocate
        // overwrites it.
        mySignal.Fire(timestamp, delayedEvent.Data);
        myPool.ReturnObject(delayedEvent);
      }
    }

    private static readonly ILogger ourLogger = Logger.GetLogger<ClrEventsArranger>();
    /// <summary>
    /// Highest timestamp delivered so far; it starts at 0 and never goes down.
    /// </summary>
    private ulong myLastTimestamp;
    /// <summary>
    /// Sorted ascending, so enumeration yields timestamp order; events sharing a timestamp keep
    /// their arrival order in the list.
    /// </summary>
    private readonly SortedDictionary<ulong, FrugalLocalList<IFireable>> myCurrentBatch;
    private ulong myEventsReceived;
    private ulong myEventsProcessed;

    /// <summary>
    /// Points to the target's EventsFinished, which is fired only after the final flush.
    /// </summary>
    private ISimpleSignal StreamingFinished { get; }

    /// <summary>
    /// Takes the events fired into source and delivers them into target in timestamp order, up to each
    /// sequence point and all of them when the stream finishes; events without a timestamp pass straight on.
    /// </summary>
    public ClrEventsArranger(Lifetime lifetime, IClrEvents target, IClrEvents source)
    {
      myCurrentBatch = new SortedDictionary<ulong, FrugalLocalList<IFireable>>();
      StreamingFinished = target.EventsFinished;

      // Untimestamped signals bypass the batch and are passed to the target at once.
      source.SessionStarted.Advise(lifetime, target.SessionStarted.Fire);
      // The lambda discards the argument the source passes and fires the target without one.
      source.RundownFinished.Advise(lifetime, _ => target.RundownFinished.Fire());
      source.OnModuleLoad.Advise(lifetime, target.OnModuleLoad.Fire);
      source.OnMethodLoad.Advise(lifetime, target.OnMethodLoad.Fire);
      source.OnMethodOffsets.Advise(lifetime, target.OnMethodOffsets.Fire);
      source.OnSortedSampling.Advise(lifetime, target.OnSortedSampling.Fire);
      source.OnEventPipeSequencePoint.Advise(lifetime, OnEventPipeSequencePoint);
      source.EventsFinished.Advise(lifetime, _ => OnStreamingFinished());

      Arrange(lifetime, source.OnAllocationTickWithCallstack, target.OnAllocationTickWithCallstack);
      Arrange(lifetime, source.OnGcStart, target.OnGcStart);
      Arrange(lifetime, source.OnGcStop, target.OnGcStop);
      Arrange(lifetime, source.OnGcHeapStat, target.OnGcHeapStat);
      Arrange(lifetime, source.OnSumEventCounter, target.OnSumEventCounter);
      Arrange(lifetime, source.OnMeanEventCounter, target.OnMeanEventCounter);
      Arrange(lifetime, source.OnCounterRateValuePublished, target.OnCounterRateValuePublished);
      Arrange(lifetime, source.OnGaugeValuePublished, target.OnGaugeValuePublished);
      Arrange(lifetime, source.OnHistogramValuePublished, target.OnHistogramValuePublished);
      Arrange(lifetime, source.OnUpDownCounterRateValuePublished, target.OnUpDownCounterRateValuePublished);
      Arrange(lifetime, source.OnCommandExecutingWithCallstack, target.OnCommandExecutingWithCallstack);
      Arrange(lifetime, source.OnCommandExecuted, target.OnCommandExecuted);
      Arrange(lifetime, source.OnConnectionOpenedWithCallstack, target.OnConnectionOpenedWithCallstack);
      Arrange(lifetime, source.OnConnectionClosed, target.OnConnectionClosed);
      Arrange(lifetime, source.OnCommandDataReaderDisposing, target.OnCommandDataReaderDisposing);
      Arrange(lifetime, source.OnAspBeforeEvent, target.OnAspBeforeEvent);
      Arrange(lifetime, source.OnAfterControllerActionMethod, target.OnAfterControllerActionMethod);
      Arrange(lifetime, source.OnAfterHandlerMethod, target.OnAfterHandlerMethod);
      Arrange(lifetime, source.OnAfterViewComponent, target.OnAfterViewComponent);
      Arrange(lifetime, source.OnDebuggerBreak, target.OnDebuggerBreak);
      Arrange(lifetime, source.OnDebuggerContinue, target.OnDebuggerContinue);
      Arrange(lifetime, source.OnMainThread, target.OnMainThread);
      Arrange(lifetime, source.OnThreadReady, target.OnThreadReady);
      Arrange(lifetime, source.OnDebugIpcStart, target.OnDebugIpcStart);
      Arrange(lifetime, source.OnDebugIpcStop, target.OnDebugIpcStop);
      Arrange(lifetime, source.OnMessageCheckDelay, target.OnMessageCheckDelay);
      Arrange(lifetime, source.OnInputProcessDelay, target.OnInputProcessDelay);
    }

    private void Arrange<T>(Lifetime lifetime, ISignalWithTimestamp<T> source, ISignalWithTimestamp<T> target)
    {
      var group = new EventGroup<T>(target);
      // The timestamp comes from the source event; the payload is wrapped and buffered until a
      // flush reaches its key.
      source.AdviseWithTimestamp(lifetime, e => OnEvent(e.Timestamp, group.Allocate(e.Event)));
    }

    private void ProcessEvent(ulong currentTimestamp, IFireable fire)
    {
      // An older event is still delivered, but myLastTimestamp is left as it was. For example,
      // with last 100 and current 90 the error is logged, the event fires at 90, and the last
      // timestamp stays 100.
      if (myLastTimestamp > currentTimestamp)
      {
        ourLogger.Error(new ApplicationException("Invalid tick sequence")
          .AddDataUnsafe("previousTimestamp", myLastTimestamp)
          .AddDataUnsafe("currentTimestamp", currentTimestamp));
        fire.Fire(currentTimestamp);
        myEventsProcessed++;
        return;
      }

      myLastTimestamp = currentTimestamp;
      fire.Fire(currentTimestamp);
      myEventsProcessed++;
    }

    private void ProcessEventsUntil(ulong? timestamp = null)
    {
      ourLogger.Trace($"ProcessEventsUntil {timestamp}");
      // Null means flush every entry, as used when streaming finishes.
      if (timestamp == null)
      {
        foreach (var keyValuePair in myCurrentBatch)
        {
          var list = keyValuePair.Value;
          foreach (var fireable in list)
            ProcessEvent(keyValuePair.Key, fireable);
        }
      
        // The dictionary is cleared after the loop because it cannot be changed while it is being
        // enumerated.
        myCurrentBatch.Clear();
        return;
      }
      
      // Keys are collected here and removed after the loop for the same reason.
      var keysToRemove = new List<ulong>(myCurrentBatch.Count);
      foreach (var keyValuePair in myCurrentBatch)
      {
        // Keys are ascending, so the first key past the point ends the loop. With keys 5, 10 and
        // 15 and a point of 10, events 5 and 10 fire and are removed, and 15 stays.
        if (keyValuePair.Key > timestamp.Value)
          break;

        var list = keyValuePair.Value;
        foreach (var fireable in list)
          ProcessEvent(keyValuePair.Key, fireable);
        
        keysToRemove.Add(keyValuePair.Key);
      }

      foreach (var key in keysToRemove)
        myCurrentBatch.Remove(key);
    }

    // Internal
    private void OnEventPipeSequencePoint(ulong sequencePoint)
    {
      ProcessEventsUntil(sequencePoint);
    }

    // Internal
    private void OnStreamingFinished()
    {
      // Flushes repeat until the batch is empty, which also covers events added to it while an
      // earlier flush was firing.
      while (myCurrentBatch.Count != 0)
        ProcessEventsUntil();
      
      ourLogger.Info($"{myEventsReceived} events received, {myEventsProcessed} events processed");
      StreamingFinished.Fire();
    }

    #region OnEvent

    private void OnEvent(ulong timestamp, IFireable fire)
    {
      // local is a copy of the stored list value, so after Add it must be written back to the
      // dictionary.
      if (myCurrentBatch.TryGetValue(timestamp, out var local))
      {
        local.Add(fire);
        myCurrentBatch[timestamp] = local;
      }
      else
        myCurrentBatch.Add(timestamp, FrugalLocalList<IFireable>.Of(fire));

      myEventsReceived++;
    }
    #endregion
  }
}
