/*
 * Writes records into a data session's streaming storage the way the collector does, starts the
 * session and waits for SessionFinished, then checks what reached the CLR events or the CLR data
 * provider. Each record is a SystemData header followed by the raw payload struct, written by
 * Write. The sections are the service section, carrying session start and stop; a runtime section;
 * and, in the EventPipe test, a sequence-point section naming the runtime section. The last test
 * feeds OrderEvents directly, with no session, to show events held back until a sequence point or
 * the end of events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Util.Tasks;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntime.V16;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider;
using JetBrains.Util.Concurrency.Threading;
using ServiceEventId = JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider.EventId;
using RuntimeEventId = JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntime.V16.EventId;

namespace DPA.Core.Tests
{
  public class DataSessionScopeTests
  {
    [Fact]
    public void StartedSessionReadsTheCollectorsStreamingStorageUntilItsStop()
    {
      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      // Each test gets a fresh scope over its own lifetime and signals.
      var scope = CreateScope(lifetime, new SessionSignals());

      // The collector's part: the service section (start, stop) and the runtime section (one GC start).
      var storage = scope.StreamingStorage.OpenReadWrite(lifetime);
      var service = storage.CreateSection(lifetime, (int) TimelineSectionTypes.SERVICE, 2);
      var runtime = storage.CreateSection(lifetime, 2121, 1);
      // The GC record sits in its own section with tick 20, between the session start at 10 and
      // the stop at 30.
      Write(runtime, 20, (byte) RuntimeEventId.GarbageCollectionStartId1V1, new GarbageCollectionStartId1V1 { Count = 3, Depth = 2 });
      // Process id 42 is checked later through the data provider's SessionStarted value.
      Write(service, 10, (byte) ServiceEventId.SessionStartId1, new SessionStartId1 { ProcessId = 42, TimerResolution = 1000, Tick = 10 });
      Write(service, 30, (byte) ServiceEventId.SessionStopId3, new SessionStopId3 { Tick = 30 });

      var collections = new List<(ulong, GcStart)>();
      // The handler is attached before StartSession so no event is missed.
      scope.ClrEvents.OnGcStart.AdviseWithTimestamp(lifetime, e => collections.Add((e.Timestamp, e.Event)));
      scope.StartSession();
      WaitForFinish(scope);

      Assert.Equal(42, ((DataSessionScope.IDataSession) scope).Builder.Build<Session.IClrDataProvider>().SessionStarted.Value.ProcessId);
      // Count and Depth come from the payload and the other three fields stay zero; the timestamp
      // is the header's tick.
      Assert.Equal(new[] { (20UL, new GcStart(3, 2, 0, 0, 0)) }, collections);
    }

    [Fact]
    public void EventPipeSessionReadsTheRuntimeSectionsItsSequencePointsCover()
    {
      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      var scope = CreateScope(lifetime, new SessionSignals());
      var storage = scope.StreamingStorage.OpenReadWrite(lifetime);
      var service = storage.CreateSection(lifetime, (int) TimelineSectionTypes.SERVICE, 2);
      var runtime = storage.CreateSection(lifetime, 2121, 1);
      var sequencePoints = storage.CreateSection(lifetime, (int) TimelineSectionTypes.EventPipeWeakSequencePoints, 1);
      Write(runtime, 20, (byte) RuntimeEventId.GarbageCollectionStartId1V1, new GarbageCollectionStartId1V1 { Count = 3, Depth = 2 });
      // The header: one section covered, the runtime's; then one sequence point (timestamp, the runtime section's end).
      sequencePoints.Write(MemoryMarshal.AsBytes(new uint[] { 1, 2121 }.AsSpan()));
      // The second value is the header size plus the payload size, the byte offset just past the
      // one GC record in the runtime section; the point's timestamp is 25.
      sequencePoints.Write(MemoryMarshal.AsBytes(new ulong[] { 25, (ulong) (Marshal.SizeOf<SystemData>() + Marshal.SizeOf<GarbageCollectionStartId1V1>()) }.AsSpan()));
      Write(service, 10, (byte) ServiceEventId.SessionStartId1, new SessionStartId1 { ProcessId = 42, TimerResolution = 1000, Tick = 10 });
      Write(service, 30, (byte) ServiceEventId.SessionStopId3, new SessionStopId3 { Tick = 30 });

      var collections = new List<ulong>();
      scope.ClrEvents.OnGcStart.AdviseWithTimestamp(lifetime, e => collections.Add(e.Timestamp));
      scope.StartSession();
      WaitForFinish(scope);

      // The GC at tick 20 lies before the sequence point at 25 and is delivered.
      Assert.Equal(new[] { 20UL }, collections);
    }

    [Fact]
    public void StopBeforeTheStartAbortsTheSessionWithTheCollectorsReason()
    {
      using var definition = new LifetimeDefinition();
      var signals = new SessionSignals();
      var reasons = new List<CollectorSessionStopReason>();
      // The handler is attached before the scope is built, so an error signalled during the
      // session is captured.
      signals.SessionStartErrorSignal.Advise(definition.Lifetime, reasons.Add);
      var scope = CreateScope(definition.Lifetime, signals);
      var service = scope.StreamingStorage.OpenReadWrite(definition.Lifetime).CreateSection(definition.Lifetime, (int) TimelineSectionTypes.SERVICE, 2);
      // There is only a stop record with a reason and no start record.
      Write(service, 10, (byte) ServiceEventId.SessionStopId12V1, new SessionStopId12V1 { StopReason = (uint) CollectorSessionStopReason.MonitoringProcessExited });

      scope.StartSession();
      WaitForFinish(scope);

      // The error signal fires once with the reason from the stop record.
      Assert.Equal(new[] { CollectorSessionStopReason.MonitoringProcessExited }, reasons);
      Assert.Equal(CollectorSessionStopReason.MonitoringProcessExited, ((DataSessionScope.IDataSession) scope).Builder.Build<Session.IClrDataProvider>().StopReason.Value);
    }

    [Fact]
    public void ProcessTerminatingBeforeItsSessionStartEndsTheWait()
    {
      using var definition = new LifetimeDefinition();
      var scope = CreateScope(definition.Lifetime, new SessionSignals());
      // The storage is opened but stays empty, so no session start ever arrives.
      scope.StreamingStorage.OpenReadWrite(definition.Lifetime);

      scope.StartSession();
      ((DataSessionScope.IDataSession) scope).Builder.Build<Session.IClrDataProvider>().OnProcessTerminating();
      WaitForFinish(scope);
    }

    [Fact]
    public void UnorderedEventsReachTheTargetInTimestampOrderUpToEachSequencePoint()
    {
      using var definition = new LifetimeDefinition();
      var target = new Session.Impl.ClrEvents();
      var seen = new List<ulong>();
      target.OnGcStart.AdviseWithTimestamp(definition.Lifetime, e => seen.Add(e.Timestamp));
      // OrderEvents returns a source whose events are buffered before they reach the target.
      var source = Session.Impl.ClrEventsEx.OrderEvents(target, definition.Lifetime);

      foreach (var tick in new ulong[] { 30, 10, 20 })
        source.OnGcStart.Fire(tick, new GcStart());
      // Nothing is delivered before a sequence point.
      Assert.Empty(seen);
      source.OnEventPipeSequencePoint.Fire(20);
      // The sequence point at 20 releases the buffered events with timestamps up to 20, sorted: 10
      // then 20; 30 stays buffered.
      Assert.Equal(new ulong[] { 10, 20 }, seen);
      source.EventsFinished.Fire();
      // EventsFinished flushes what remains, here 30.
      Assert.Equal(new ulong[] { 10, 20, 30 }, seen);
    }

    private static DataSessionScope.DataSessionScope CreateScope(Lifetime lifetime, ISessionSignals signals)
    {
      // The shell provides the lifetime, schedulers, the given session signals and a sequential
      // scheduler for the session scope.
      var shell = new Builder("Shell", new object[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create });
      shell.Treat<Lifetime>().AsInstance(lifetime);
      shell.Treat<ITaskSchedulerManager>().AsCreated<TaskSchedulerManager>().AsSingleton(lifetime);
      shell.Treat<PrioritySchedulers>().AsIs().AsSingleton(lifetime);
      shell.Treat<ISessionSignals>().AsInstance(signals);
      shell.Treat<SequentialScheduler>().AsInstance(new SequentialScheduler("session"));
      return new DataSessionScope.DataSessionScope(lifetime, new MediatorSessionId(1), new NullSessionStatistics(), shell);
    }

    private static void WaitForFinish(DataSessionScope.DataSessionScope scope)
    {
      // Polls at most 200 times 50 ms, about ten seconds.
      for (var i = 0; i < 200 && !scope.SessionFinished.Value; i++)
        Thread.Sleep(50);
      Assert.True(scope.SessionFinished.Value);
    }

    /// <summary>
    /// The unmanaged constraint lets the payload be reinterpreted as bytes.
    /// </summary>
    private static void Write<T>(IMemoryMappedSection section, ulong tick, byte eventId, T payload) where T : unmanaged
    {
      var header = new SystemData { Tick = tick, ThreadId = 1, EventId = eventId };
      // CreateReadOnlySpan over the local gives a one-element span without copying into an array.
      section.Write(MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref header, 1)));
      section.Write(MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref payload, 1)));
    }
  }
}
