/*
 * Drives one profiling session's event stream from the first service event to the end of
 * streaming, and republishes what it reads to an IClrEvents target. StartProcessing attaches the
 * streaming sections and starts HandleStreamingAsync. That method waits for a session start or
 * stop event, runs the rundown phase when a rundown processor exists, and then runs the runtime
 * phase. Each phase is a chain of continuations: one read is scheduled on the session start
 * scheduler, and its status decides whether to read again at once, wait and retry, or complete.
 * Completion signals are fired on the data processing scheduler. The lifetimes built in the
 * constructor stop the chain and release the data sources in a fixed order.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using BeatyBit.Armature;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Sampling;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.DataCollector.Dal.V2.Service;
using DPA.Core.DataSessionScope;
using DPA.Core.DataSessionScope.Parsing;
using DPA.Core.Processing;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Util;
using JetBrains.Common.Util.Tasks;
using JetBrains.Util.Logging;
using ILogger = JetBrains.Util.ILogger;
using EventId = JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider.EventId;

namespace DPA.Core.Session.Impl
{
  [UsedImplicitly]
  public class ClrDataProvider : IClrDataProvider
  {
    /// <summary>
    /// These names are the injection keys for the two schedulers the constructor takes: one runs
    /// every read step, the other fires the completion signals.
    /// </summary>
    public const string SessionStartScheduler = "SessionStartScheduler";
    public const string DataProcessingScheduler = "DataProcessingScheduler";

    private static ILogger ourLogger = JetBrains.Util.Logging.Logger.GetLogger<ClrDataProvider>();

    /// <summary>
    /// Kernel events are read only up to this many seconds behind the current performance counter,
    /// so late runtime events can still arrive before them.
    /// </summary>
    private const UInt32 KernelThresholdInSeconds = 3;
    /// <summary>
    /// Upper bound on merged processor events handled by one ReadProcessorEvents call before the
    /// cancellation token and time slice are checked again.
    /// </summary>
    private const Int32 EventsPerTask = 1000;

    private readonly IStreamingSections myStreamingSections;
    [NotNull] private readonly ITaskScheduler mySessionStartScheduler;
    [NotNull] private readonly ITaskScheduler myDataProcessingScheduler;
    [CanBeNull] private readonly ISessionStatistics myStatistics;
    [NotNull] private readonly EventsCounter myEventsCounter;
    private readonly ILogger myLogger;
    private readonly Lifetime myDataAccessLifetime;
    /// <summary>
    /// Built on the streaming lifetime, so every scheduled read, delay and signal task stops once
    /// that lifetime ends.
    /// </summary>
    private readonly AsyncLifetime myProcessingLifetime;
    /// <summary>
    /// Cancelled by OnProcessTerminating so that ProcessSessionStartAsync stops polling; it is
    /// disposed when the streaming lifetime ends.
    /// </summary>
    private readonly CancellationTokenSource mySessionStartWaitCancellationTokenSource;

    private SessionDataStatistics myDataStatistic;
    /// <summary>
    /// Set once ReadDataEvents sees a session stop in the service section; every later read pass
    /// drains the remaining runtime and kernel events and then reports Finished.
    /// </summary>
    private bool myWasFinishedSignalReceived;

    private readonly Lifetime myLifetime;
    private IClrEvents myEventsTarget;
    /// <summary>
    /// Invoked once from OnStartEvent with the data access lifetime and the possibly reordered
    /// events target, producing the rundown, kernel, debugger worker and runtime processors.
    /// </summary>
    private readonly Func<Lifetime, IClrEvents, Processors> myStreamingProcessorsFactory;
    private DotNetRundownProcessor myDotNetRundownProcessor;
    [CanBeNull] private KernelEventsProcessor myKernelEventsProcessor;
    [CanBeNull] private DebuggerWorkerEventsProcessor myDebuggerWorkerEventsProcessor;
    private IEventsProcessor[] myEventsProcessors;
    /// <summary>
    /// Both are raw timer ticks: the first is the session start event's tick, and the last is
    /// raised as events are processed; FlushSectionsStatistics turns their difference into the
    /// session duration.
    /// </summary>
    private ulong myFirstEventTimestamp;
    private ulong myLastEventTimestamp;
    private TimerResolution? myRuntimeTimerResolution;
    private OptionalSectionParserStreamReader<OneEventBuffer, Parser> myServiceSectionReader;
    private int myPid;
    private readonly ISessionSignals mySessionSignals;
    private readonly Action<Exception> myOnExceptionWhileProcessing;
    /// <summary>
    /// Maps the position of each kept runtime processor to the position of its section type in the
    /// weak sequence points reader's Types, so a sequence point's Data entry can be looked up per
    /// processor.
    /// </summary>
    private int[] myEventPipeWeakSequencePointsWeakMap;
    private EventPipeWeakSequencePointsReader myEventPipeWeakSequencePointsReader;

    /// <summary>
    /// Written by AbortProcessingAsync and by whichever session stop event carries a reason; it
    /// stays null if the session ends any other way.
    /// </summary>
    private readonly IViewableProperty<CollectorSessionStopReason?> myStopReason = new ViewableProperty<CollectorSessionStopReason?>();

    /// <summary>
    /// Assigned in OnStartEvent once the first session start event is parsed.
    /// </summary>
    private readonly IViewableProperty<SessionStarted> mySessionStarted = new WriteOnceProperty<SessionStarted>();
    private readonly IViewableProperty<IClrEvents> myRawClrEvents = new ViewableProperty<IClrEvents>();

    private readonly Stopwatch myRuntimeStopwatch = new Stopwatch();

    /// <summary>
    /// Poll intervals used after an empty read: 100 ms while waiting for session start, 1 s during
    /// rundown and 500 ms during runtime. The last value also caps how long one runtime read may
    /// keep the scheduler thread.
    /// </summary>
    private static readonly TimeSpan ourSessionStartedWaitIdleInterval = TimeSpan.FromMilliseconds(100);
    private static readonly TimeSpan ourRundownIdleInterval = TimeSpan.FromMilliseconds(1000);
    private static readonly TimeSpan ourRuntimeIdleInterval = TimeSpan.FromMilliseconds(500);
    private static readonly TimeSpan ourEventPipeWeakSequencePointsProcessingInterval = TimeSpan.FromMilliseconds(100);

    public ClrDataProvider(
      Lifetime lifetime,
      MediatorSessionId mediatorSessionId,
      [NotNull] IStreamingSections streamingSections,
      [NotNull, Inject(SessionStartScheduler)] ITaskScheduler sessionStartScheduler,
      [NotNull, Inject(DataProcessingScheduler)] ITaskScheduler dataReadScheduler,
      [CanBeNull] ISessionStatistics statistics,
      [NotNull] EventsCounter eventsCounter,
      [NotNull] ISessionSignals sessionSignals,
      [CanBeNull] Action<Exception> onExceptionWhileProcessing,
      IClrEvents eventsTarget,
      Func<Lifetime, IClrEvents, Processors> streamingProcessorsFactory)
    {
      myLogger = ourLogger.GetSublogger($"{nameof(ClrDataProvider)}_{mediatorSessionId}");
      myLifetime = lifetime;
      myEventsTarget = eventsTarget;
      myStreamingProcessorsFactory = streamingProcessorsFactory;
      mySessionSignals = sessionSignals;
      myOnExceptionWhileProcessing = onExceptionWhileProcessing;

      myStreamingSections = streamingSections ?? throw new ArgumentNullException(nameof(streamingSections));
      mySessionStartScheduler = sessionStartScheduler ?? throw new ArgumentNullException(nameof(sessionStartScheduler));
      myDataProcessingScheduler = dataReadScheduler ?? throw new ArgumentNullException(nameof(dataReadScheduler));

      myStatistics = statistics;
      myEventsCounter = eventsCounter ?? throw new ArgumentNullException(nameof(eventsCounter));

      StreamingFinished = new SimpleSignal(nameof(StreamingFinished));
      RundownFinished = new SimpleSignal(nameof(RundownFinished));
      OnEventPipeSequencePoint = new JetBrains.DataFlow.Signal<ulong>(nameof(OnEventPipeSequencePoint));

      // Two separate lifetimes let processing stop before the data sources it reads are torn down;
      // the data access lifetime is handed to AttachStreaming and to the processor factory.
      var streamingLifetimeDefinition = Lifetime.Define($"Session {mediatorSessionId} streaming");
      var dataAccessLifetimeDefinition = Lifetime.Define($"Session {mediatorSessionId} dataAccess");

      // On session lifetime end, statistics are flushed first while every section is still
      // attached. The streaming lifetime ends next, which cancels processing and disposes the
      // start wait token source. Data access ends last, so no read step is left running against
      // released sections.
      lifetime.OnTermination(() =>
      {
        FlushSectionsStatistics();

        myLogger.Verbose($"RuntimeStopwatch: {myRuntimeStopwatch.Elapsed}");

        myLogger.Verbose("Lifetime is terminating");
        streamingLifetimeDefinition.Terminate();
        myLogger.Verbose("streamingLifetime terminated");
        dataAccessLifetimeDefinition.Terminate();
        myLogger.Verbose("Lifetime is terminated");
      });

      myDataAccessLifetime = dataAccessLifetimeDefinition.Lifetime;

      myProcessingLifetime =
        new AsyncLifetime(streamingLifetimeDefinition.Lifetime, "ClrDataProvider processing lifetime");

      mySessionStartWaitCancellationTokenSource = new CancellationTokenSource();
      streamingLifetimeDefinition.Lifetime.OnTermination(() => { mySessionStartWaitCancellationTokenSource.Dispose(); });
    }

    /// <summary>
    /// Collects the duration, the events counter data and the section data into one statistics
    /// record, logs it, and passes it to the optional statistics sink.
    /// </summary>
    private void FlushSectionsStatistics()
    {
      // Timer resolution is known only after a session start event, so a session that never
      // started reports no duration.
      if (myRuntimeTimerResolution.HasValue)
      {
        myDataStatistic.Duration =
          myRuntimeTimerResolution.Value.ToTimeSpan(myLastEventTimestamp - myFirstEventTimestamp);
      }

      myEventsCounter.FlushStatistics(ref myDataStatistic);
      myStreamingSections.FlushStatistics(ref myDataStatistic);
      myDataStatistic.Log(myLogger, LoggingLevel.TRACE);
      myStatistics?.SessionDataStatistics(myDataStatistic);
    }

    /// <summary>
    /// Returns Unit so it can be scheduled as a value-returning step, which gives
    /// ProceedRundownAsync a typed task that TryTranslateFail can inspect. The target is told
    /// before this provider's own RundownFinished subscribers.
    /// </summary>
    private Unit FireRundownFinished()
    {
      myLogger.Verbose("Fire RundownFinished signal");
      myEventsTarget.RundownFinished.Fire();
      RundownFinished.Fire();
      return Unit.Instance;
    }

    /// <summary>
    /// Reached from TerminateAsync after normal streaming, and from AbortProcessingAsync. The
    /// events target gets EventsFinished before the provider's own StreamingFinished fires, so
    /// consumers of the target have finished when outside subscribers react.
    /// </summary>
    private void FireStreamingFinished()
    {
      myLogger.Verbose("Fire EventsFinished signal");

      myStatistics?.StreamingFinished();
      myEventsTarget.EventsFinished.Fire();
      myLogger.Verbose("EventsFinished signal processed");

      myLogger.Verbose("Fire StreamingFinished signal");
      StreamingFinished.Fire();
      myLogger.Verbose("StreamingFinished signal processed");
    }

    private void AttachStreaming()
    {
      myLogger.Verbose("Attaching streaming");
      myStreamingSections.AttachStreaming(myDataAccessLifetime);
      // The service section reader must exist before HandleStreamingAsync runs, because
      // ProcessSessionStart reads from it on the first scheduled step.
      myServiceSectionReader = myStreamingSections.GetServiceSectionReader();
    }

    public void StartProcessing()
    {
      myStatistics?.StreamingStarted();
      AttachStreaming();
      // The streaming task is not awaited. Failures are reported through the statistics sink, the
      // logger and the optional exception callback inside HandleStreamingAsync.
      TaskEx.NoAwait(HandleStreamingAsync());
    }

    /// <summary>
    /// A process that terminates before its session start arrives sends none: the wait for it ends.
    /// </summary>
    public void OnProcessTerminating()
    {
      // The token source is disposed when the streaming lifetime ends, and the processing lifetime
      // is built on that lifetime. Once processing is cancelled, the wait has already ended, so
      // cancelling again is skipped.
      if (myProcessingLifetime.Token.IsCancellationRequested) return;
      mySessionStartWaitCancellationTokenSource.Cancel();
    }

    /// <summary>
    /// Runs on the data processing scheduler under the processing lifetime, so it does nothing once
    /// that lifetime has ended.
    /// </summary>
    public void AbortProcessingAsync(CollectorSessionStopReason errorCode)
    {
      myDataProcessingScheduler.Schedule(myProcessingLifetime, cancellationToken =>
        {
          myLogger.Verbose($"{nameof(AbortProcessingAsync)} {errorCode}");
          // The reason is stored before StreamingFinished fires, so handlers of that signal can
          // already read StopReason.
          myStopReason.Value = errorCode;
          FireStreamingFinished();
        }
      );
    }

    public ISimpleSignal StreamingFinished { get; }
    public IReadonlyProperty<CollectorSessionStopReason?> StopReason => myStopReason;
    public ISimpleSignal RundownFinished { get; }
    public JetBrains.DataFlow.ISignal<ulong> OnEventPipeSequencePoint { get; }
    public IReadonlyProperty<SessionStarted> SessionStarted => mySessionStarted;
    public IReadonlyProperty<IClrEvents> RawClrEvents => myRawClrEvents;

    /// <summary>
    /// Runs the three phases in order and ends with TerminateAsync on every path that neither
    /// throws nor is cancelled. A cancelled phase surfaces as OperationCanceledException, which
    /// skips TerminateAsync. Any other exception is counted, logged, passed to the callback and
    /// rethrown.
    /// </summary>
    private async Task HandleStreamingAsync()
    {
      SessionStarted? sessionStarted = null;
      try
      {
        myLogger.Verbose("Start process streaming");

        // Done with a value means the session started. Done without a value means a stop event
        // came first. Not done means the wait was cancelled or the process was terminating.
        var (done, result, sessionStopReason) = await ProcessSessionStartAsync();
        if (done && result != null)
        {
          myStatistics?.StreamingSessionStartedReceived();
          sessionStarted = result;

          myLogger.Verbose($"{nameof(SessionStartResult)} {result}");
          // Publishes the target as it is after OnStartEvent, which may already be the reordering
          // wrapper.
          myRawClrEvents.Value = myEventsTarget;

          var rundownCompleted = false;
          if (myDotNetRundownProcessor != null)
          {
            myStatistics?.StreamingRundownStarted();
            rundownCompleted = await ProceedRundownAsync();
            myLogger.Verbose($"Proceed rundown finished, complete {rundownCompleted}");
          }

          // Runtime events are read when no rundown exists or when the rundown completed. A
          // rundown that ended with Aborted because the session stopped skips straight to
          // TerminateAsync.
          if (myDotNetRundownProcessor == null || rundownCompleted)
          {
            myStatistics?.StreamingRuntimeStarted();
            await ProceedRuntimeAsync();
            myLogger.Verbose("Proceed runtime finished");
          }
        }
        else
        {
          // A stop event seen before any start leaves Started null. The reason is Unknown unless
          // the stop event carried one.
          if (done && result == null)
          {
            myStatistics?.StreamingCancelled((int)sessionStopReason);
            mySessionSignals.SessionStartErrorSignal.Fire(sessionStopReason);

            myLogger.Warn($"Abort session received, reason: {sessionStopReason}");
          }
          else
          {
            myLogger.Warn("No session start received");
          }
        }

        TerminateAsync();
      }
      catch (OperationCanceledException)
      {
        myStatistics?.StreamingProcessingCancelled();
        myLogger.Verbose($"streaming handling cancelled, pid: {sessionStarted?.ProcessId.ToString() ?? "no pid"}");
      }
      catch (Exception ex)
      {
        myStatistics?.StreamingFailed();
        myLogger.Error(ex, $"streaming handling aborted, pid: {sessionStarted?.ProcessId.ToString() ?? "no pid"}");
        myOnExceptionWhileProcessing?.Invoke(ex);
        throw;
      }
      finally
      {
        myLogger.Verbose($"streaming handling finished, pid: {sessionStarted?.ProcessId.ToString() ?? "no pid"}");
      }
    }

    /// <summary>
    /// Loops read steps as chained continuations instead of blocking a thread. MoreEvents
    /// reschedules at once, NoEvents waits 500 ms, and Finished completes the returned task. A
    /// failed or cancelled read is copied into the task by TryTranslateFail.
    /// </summary>
    private Task ProceedRuntimeAsync()
    {
      myLogger.Verbose("Processing runtime");
      var tcs = new TaskCompletionSource<object>();

      void ProceedRuntimeAsyncForEachEvent()
      {
        // The delay's continuation runs even when the delay was cancelled by the lifetime, so this
        // check is what ends the chain with a cancelled task.
        if (myProcessingLifetime.Token.IsCancellationRequested)
        {
          myLogger.Trace($"{nameof(ProceedRuntimeAsync)} cancelled");
          tcs.SetCanceled();
          return;
        }

        myLogger.Trace($"schedule runtime read");
        // The read runs on the session start scheduler. The stopwatch accumulates only the time
        // spent inside reads, not the idle delays between them.
        mySessionStartScheduler
          .Schedule(myProcessingLifetime, cancellationToken =>
          {
            myRuntimeStopwatch.Start();
            var readEventsStatus = ReadDataEvents(cancellationToken);
            myRuntimeStopwatch.Stop();
            return readEventsStatus;
          })
          .ContinueWith(readRuntimeEventsTask =>
          {
            if (TryTranslateFail(readRuntimeEventsTask, tcs))
            {
              return;
            }

            switch (readRuntimeEventsTask.Result)
            {
              case SectionReadStatus.Finished:
                myLogger.Trace("runtime read finished");
                tcs.SetResult(null);
                break;

              case SectionReadStatus.MoreEvents:
                ProceedRuntimeAsyncForEachEvent();
                break;

              case SectionReadStatus.NoEvents:
                Task
                  .Delay(ourRuntimeIdleInterval, myProcessingLifetime.Token)
                  .ContinueWith(_ => { ProceedRuntimeAsyncForEachEvent(); }, TaskContinuationOptions.ExecuteSynchronously);
                break;

              default:
                throw new ArgumentOutOfRangeException();
            }
          }, TaskContinuationOptions.ExecuteSynchronously);
      }

      ProceedRuntimeAsyncForEachEvent();
      return tcs.Task;
    }

    /// <summary>
    /// Returns false when the task succeeded, so the caller may read Result. Otherwise it moves the
    /// task's exception, or its cancellation, into the completion source and returns true. A task
    /// with neither is reported as an ApplicationException.
    /// </summary>
    private bool TryTranslateFail<TSource, TTarget>(Task<TSource> task, TaskCompletionSource<TTarget> tcs)
    {
      if (task.IsSucceededEx())
      {
        return false;
      }

      AggregateException aggregateException = task.Exception;
      if (aggregateException != null)
      {
        myLogger.Trace($"task failed with {aggregateException}");
        tcs.SetException(aggregateException);
      }
      else if (task.IsCanceled)
      {
        myLogger.Trace("task is cancelled");
        tcs.SetCanceled();
      }
      else
      {
        myLogger.Trace("Task faulted with unknown reason");
        tcs.SetException(new ApplicationException("Task faulted with unknown reason"));
      }

      return true;
    }

    /// <summary>
    /// Same continuation loop as ProceedRuntimeAsync. The task ends true after a Finished read and
    /// a successful RundownFinished fire, and false when a session stop arrives during rundown.
    /// </summary>
    private Task<bool> ProceedRundownAsync()
    {
      myLogger.Verbose("Processing rundown");
      var tcs = new TaskCompletionSource<bool>();

      void ProceedRundownAsyncForEachEvent()
      {
        if (myProcessingLifetime.Token.IsCancellationRequested)
        {
          myLogger.Trace($"{nameof(ProceedRuntimeAsync)} cancelled");
          tcs.SetCanceled();
          return;
        }

        myLogger.Trace($"schedule rundown read");
        mySessionStartScheduler
          .Schedule(myProcessingLifetime, ReadRundownEvents)
          .ContinueWith(readRundownEventsTask =>
          {
            if (TryTranslateFail(readRundownEventsTask, tcs))
            {
              return;
            }

            switch (readRundownEventsTask.Result)
            {
              // Completion is reported only after the RundownFinished signal has run on the data
              // processing scheduler, so runtime reading starts after all rundown handlers.
              case SectionReadStatus.Finished:
                myDataProcessingScheduler
                  .Schedule(myProcessingLifetime, cancellationToken => FireRundownFinished())
                  .ContinueWith(fireRundownFinishedTask =>
                  {
                    if (TryTranslateFail(fireRundownFinishedTask, tcs))
                    {
                      return;
                    }

                    myLogger.Verbose("Rundown complete");
                    tcs.SetResult(true);
                  }, TaskContinuationOptions.ExecuteSynchronously);
                break;

              // Aborted comes only from ReadRundownEvents, which returns it when the service
              // section reports a session stop.
              case SectionReadStatus.Aborted:
                myLogger.Verbose("Rundown aborted with session stop");
                tcs.SetResult(false);
                break;

              case SectionReadStatus.MoreEvents:
                ProceedRundownAsyncForEachEvent();
                break;

              case SectionReadStatus.NoEvents:
                Task
                  .Delay(ourRundownIdleInterval, myProcessingLifetime.Token)
                  .ContinueWith(_ => { ProceedRundownAsyncForEachEvent(); },
                    TaskContinuationOptions.ExecuteSynchronously);
                break;

              default:
                throw new ArgumentOutOfRangeException();
            }
          }, TaskContinuationOptions.ExecuteSynchronously);
      }

      ProceedRundownAsyncForEachEvent();
      return tcs.Task;
    }


    /// <summary>
    /// The rundown processor is read first. MoreEvents and Finished from it are returned directly.
    /// Only when it has nothing buffered is the service section checked, so that a stop arriving
    /// during rundown is noticed.
    /// </summary>
    private SectionReadStatus ReadRundownEvents(CancellationToken cancellationToken)
    {
      ourLogger.Trace("ReadRundownEvents");

      if (myDotNetRundownProcessor != null)
      {
        switch (myDotNetRundownProcessor.ReadEvents(cancellationToken))
        {
          case SectionReadStatus.MoreEvents:
            ourLogger.Trace($"myDotNetRundownProcessor ReadStatus.{nameof(SectionReadStatus.MoreEvents)}");
            return SectionReadStatus.MoreEvents;
          case SectionReadStatus.NoEvents:
            ourLogger.Trace($"myDotNetRundownProcessor ReadStatus.{nameof(SectionReadStatus.NoEvents)}");
            break;
          case SectionReadStatus.Finished:
            ourLogger.Trace($"myDotNetRundownProcessor ReadStatus.{nameof(SectionReadStatus.Finished)}");
            return SectionReadStatus.Finished;
        }
      }

      // Service events such as main thread notices are consumed until the section is empty
      // (NoEvents) or a stop appears. A stop is mapped to Aborted so the caller can tell it apart
      // from a completed rundown.
      while (!cancellationToken.IsCancellationRequested)
      {
        switch (ReadServiceSection())
        {
          case SectionReadStatus.MoreEvents:
            ourLogger.Trace($"{nameof(ReadServiceSection)} ReadStatus.{nameof(SectionReadStatus.MoreEvents)}");
            break;
          case SectionReadStatus.NoEvents:
            ourLogger.Trace($"{nameof(ReadServiceSection)} ReadStatus.{nameof(SectionReadStatus.NoEvents)}");
            return SectionReadStatus.NoEvents;
          case SectionReadStatus.Finished:
            ourLogger.Trace($"{nameof(ReadServiceSection)} ReadStatus.{nameof(SectionReadStatus.Finished)}");
            return SectionReadStatus.Aborted;
        }
      }

      ourLogger.Verbose($"ReadRuntimeEvents ReadStatus.{nameof(SectionReadStatus.MoreEvents)}");
      return SectionReadStatus.NoEvents;
    }

    /// <summary>
    /// Done false is the default and means "keep waiting"; Started stays null when a stop event,
    /// rather than a start, ended the wait.
    /// </summary>
    private record struct SessionStartResult(
      Boolean Done = false, 
      SessionStarted? Started = null,
      CollectorSessionStopReason SessionStopReason = CollectorSessionStopReason.Unknown);

    /// <summary>
    /// Polls ProcessSessionStart every 100 ms until it returns Done. Processing cancellation, the
    /// OnProcessTerminating token, and a cancelled scheduled step all resolve the task with the
    /// default result instead of cancelling it, so HandleStreamingAsync logs "No session start
    /// received" and still terminates.
    /// </summary>
    private Task<SessionStartResult> ProcessSessionStartAsync()
    {
      var tcs = new TaskCompletionSource<SessionStartResult>();

      void ProcessSessionStartAsyncForEachEvent()
      {
        if (myProcessingLifetime.Token.IsCancellationRequested ||
            mySessionStartWaitCancellationTokenSource.Token.IsCancellationRequested)
        {
          myLogger.Trace($"Session start waiting cancelled");
          tcs.SetResult(default);
          return;
        }

        myLogger.Trace($"schedule ProcessSessionStart");
        mySessionStartScheduler
          .Schedule(myProcessingLifetime, cancellationToken => ProcessSessionStart())
          .ContinueWith(sessionStartTask =>
          {
            // Cancellation is checked before TryTranslateFail, which would otherwise turn it into
            // a cancelled task and send HandleStreamingAsync to its cancellation handler.
            if (sessionStartTask.IsCancelledEx())
            {
              tcs.SetResult(default);
              return;
            }

            if (TryTranslateFail(sessionStartTask, tcs))
            {
              return;
            }

            var result = sessionStartTask.Result;
            if (result.Done)
            {
              tcs.SetResult(sessionStartTask.Result);
            }
            else
            {
              myLogger.Trace("No session start, wait");
              Task
                .Delay(ourSessionStartedWaitIdleInterval, myProcessingLifetime.Token)
                .ContinueWith(delayTask =>
                {
                  ProcessSessionStartAsyncForEachEvent();
                }, TaskContinuationOptions.ExecuteSynchronously);
            }
          }, TaskContinuationOptions.ExecuteSynchronously);
      }

      ProcessSessionStartAsyncForEachEvent();
      return tcs.Task;
    }

    /// <summary>
    /// Schedules FireStreamingFinished on the data processing scheduler so it is ordered with
    /// RundownFinished and abort notifications scheduled there.
    /// </summary>
    private void TerminateAsync()
    {
      myDataProcessingScheduler.Schedule(myProcessingLifetime, cancellationToken =>
      {
        FireStreamingFinished();
      });
    }

    /// <summary>
    /// Records the session's pid, timer resolution and start tick, then builds the processors. The
    /// events target is wrapped for ordering before the factory runs, so every processor writes
    /// into the wrapper. Publishes SessionStarted both on the property and on the target.
    /// </summary>
    private SessionStarted OnStartEvent(
      ulong startEventTimestamp,
      int pid,
      bool isEventsOrdered,
      ulong timerResolution,
      DateTime syncTime,
      ulong syncTick)
    {
      myPid = pid;
      myRuntimeTimerResolution = new TimerResolution(timerResolution);
      myFirstEventTimestamp = startEventTimestamp;

      if (!isEventsOrdered)
      {
        myEventsTarget = myEventsTarget.OrderEvents(myProcessingLifetime);
      }

      // The processors share the data access lifetime, so they outlive processing and are released
      // last when the session lifetime ends.
      var processors = myStreamingProcessorsFactory(myDataAccessLifetime, myEventsTarget);

      myDotNetRundownProcessor = processors.DotNetRundownProcessor;
      myKernelEventsProcessor = processors.KernelEventsProcessor;
      var runtimeProcessors = myEventsProcessors = processors.RuntimeProcessors;

      myEventPipeWeakSequencePointsReader = myStreamingSections.EventPipeWeakSequencePointsReader;

      // With a weak sequence points reader present, runtime processors whose section type the
      // reader does not list are dropped. Example: Types [A, B, C] and processors typed [C, X, A]
      // leave [C, A] with the map [2, 0].
      if (myEventPipeWeakSequencePointsReader != null)
      {
        // filter out unsupported sections
        myEventsProcessors = myEventsProcessors
          .Where((processor) =>
          {
            return myEventPipeWeakSequencePointsReader.Types.IndexOf(processor.SectionType) != -1;
          })
          .ToArray();

        myEventPipeWeakSequencePointsWeakMap = myEventsProcessors
          .Select((processor) =>
          {
            return myEventPipeWeakSequencePointsReader.Types.IndexOf(processor.SectionType);
          })
          .ToArray();

        // The debugger worker processor is kept only in this mode; ReadRuntimeProviderEvents
        // drains it only when the weak sequence points reader exists.
        myDebuggerWorkerEventsProcessor = processors.DebuggerWorkerEventsProcessor;
      }

      var sessionStarted = new SessionStarted(myPid, isEventsOrdered, timerResolution, syncTime, syncTick);
      myLogger.Trace($"SessionStarted {sessionStarted}");
      mySessionStarted.Value = sessionStarted;
      myEventsTarget.SessionStarted.Fire(sessionStarted);
      return sessionStarted;
    }

    /// <summary>
    /// Consumes service events until one decides the wait; returns the default (Done false) when
    /// the section is empty so the caller polls again.
    /// </summary>
    private SessionStartResult ProcessSessionStart()
    {
      while (myServiceSectionReader.TryProcessEvent())
      {
        switch (myServiceSectionReader.Buffer.EventId)
        {
          // This event kind carries no ordering flag, so events are always treated as unordered,
          // and the sync time is the local clock at the moment of parsing.
          case EventId.SessionStartId1:
          {
            var sessionStarted = OnStartEvent(
              myServiceSectionReader.Buffer.SystemData.Tick,
              (int)myServiceSectionReader.Buffer.SessionStartId1.ProcessId,
              false,
              myServiceSectionReader.Buffer.SessionStartId1.TimerResolution,
              DateTime.Now,
              myServiceSectionReader.Buffer.SessionStartId1.Tick);
            return new SessionStartResult(true, sessionStarted);
          }
          // The date and time fields are read as a UTC moment and converted to local time, so both
          // start kinds hand OnStartEvent a local sync time.
          case EventId.SessionStartId11V1:
          {
            var utcSyncTime = new DateTime(
              (int)myServiceSectionReader.Buffer.SessionStartId11V1.Year,
              (int)myServiceSectionReader.Buffer.SessionStartId11V1.Month, // .Net months are 1-based
              (int)myServiceSectionReader.Buffer.SessionStartId11V1.Day,
              (int)myServiceSectionReader.Buffer.SessionStartId11V1.Hour,
              (int)myServiceSectionReader.Buffer.SessionStartId11V1.Minute,
              (int)myServiceSectionReader.Buffer.SessionStartId11V1.Second,
              (int)myServiceSectionReader.Buffer.SessionStartId11V1.Millisecond,
              DateTimeKind.Utc);

            var localSyncTime = utcSyncTime.ToLocalTime();

            var sessionStarted = OnStartEvent(
              myServiceSectionReader.Buffer.SystemData.Tick,
              (int)myServiceSectionReader.Buffer.SessionStartId11V1.ProcessId,
              myServiceSectionReader.Buffer.SessionStartId11V1.IsEventsOrdered != 0,
              myServiceSectionReader.Buffer.SessionStartId11V1.TimerResolution,
              localSyncTime,
              myServiceSectionReader.Buffer.SessionStartId11V1.Tick);
            return new SessionStartResult(true, sessionStarted);
          }
          // A stop before any start finishes the wait with no session; these kinds carry no
          // reason, so the result keeps Unknown.
          case EventId.ProfilerSessionStopId:
          case EventId.SessionStopId3:
            return new SessionStartResult(true);

          case EventId.SessionStopId12V1:
            myStopReason.Value = (CollectorSessionStopReason)myServiceSectionReader.Buffer.SessionStopId12V1.StopReason;
            return new SessionStartResult(true, null, (CollectorSessionStopReason)myServiceSectionReader.Buffer.SessionStopId12V1.StopReason);

          // Listed service events that are not expected before a start are logged and skipped, and
          // reading continues.
          case EventId.ProfilerSessionStartIdV0:
          case EventId.MainThreadId4:
          case EventId.ProfilerMainThreadId:
          case EventId.ThreadNameId5:
          case EventId.ProfilerDecimalFrequency:
          case EventId.ProfilerConsoleTimelineMarker:
          case EventId.ProfilerTriggerWindowTimelineMarker:
          case EventId.ProfilerCheckInstancesTimelineMarker:
          case EventId.ProfilerMonotonicFrequency:
            myLogger.Error($"Unexpected service event: {myServiceSectionReader.Buffer.EventId}");
            break;
          // An unlisted event id throws. The exception fails the scheduled step, and
          // TryTranslateFail carries it into HandleStreamingAsync's general catch.
          default:
            myLogger.Error($"Unknown service event: {myServiceSectionReader.Buffer.EventId}");
            throw new ArgumentOutOfRangeException();
        }
      }

      myLogger.Trace($"{nameof(ProcessSessionStart)}: {"no SessionStartId1 received, waiting"}");
      return default;
    }

    /// <summary>
    /// Returns false as soon as no processor has a pending event. It returns true after a full
    /// batch of 1000 or when cancellation stops the batch early.
    /// </summary>
    private bool ReadProcessorEvents(CancellationToken cancellationToken)
    {
      for (var i = 0; i < EventsPerTask && !cancellationToken.IsCancellationRequested; ++i)
      {
        if (!ReadProcessorEvent())
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// One runtime read pass. It merges runtime processor events first, then kernel events up to
    /// the threshold, then the service section. When a stop is first seen, MoreEvents is returned
    /// instead of Finished, so the next pass drains the remaining runtime and kernel events before
    /// reporting Finished.
    /// </summary>
    private SectionReadStatus ReadDataEvents(CancellationToken cancellationToken)
    {
      ourLogger.Trace($"{nameof(ReadDataEvents)}");

      // Runtime events are read first because the kernel cut-off is computed from the last runtime
      // timestamp.
      if (ReadRuntimeProviderEvents(cancellationToken) == SectionReadStatus.MoreEvents)
      {
        return SectionReadStatus.MoreEvents;
      }

      if (myKernelEventsProcessor != null)
      {
        // Kernel events are read only up to the later of the last runtime timestamp and three
        // seconds before now.
        var timeStampWithThreshold = GetTimeStampWithThreshold(myLastEventTimestamp, KernelThresholdInSeconds);
        var readStatus = myKernelEventsProcessor.ReadEvents(cancellationToken, timeStampWithThreshold);
        if (readStatus == SectionReadStatus.MoreEvents)
        {
          ourLogger.Trace($"{nameof(myKernelEventsProcessor)} ReadStatus.{nameof(SectionReadStatus.MoreEvents)}");
          return SectionReadStatus.MoreEvents;
        }

        if (readStatus == SectionReadStatus.NoEvents)
        {
          ourLogger.Trace($"{nameof(myKernelEventsProcessor)} ReadStatus.{nameof(SectionReadStatus.NoEvents)}");
        }
      }

      // final update
      if (myWasFinishedSignalReceived)
      {
        // After the stop, kernel events are read with no upper bound until a call returns anything
        // other than MoreEvents.
        if (myKernelEventsProcessor != null)
        {
          while (true)
          {
            if (myKernelEventsProcessor.ReadEvents(cancellationToken, UInt64.MaxValue) !=
                SectionReadStatus.MoreEvents)
            {
              break;
            }
          }
        }

        ourLogger.Trace("All sections are processed after finished signal received");
        return SectionReadStatus.Finished;
      }

      // Service events are consumed until the section is empty or a stop arrives; main thread
      // notices are forwarded along the way.
      while (!cancellationToken.IsCancellationRequested)
      {
        var readStatus = ReadServiceSection();
        switch (readStatus)
        {
          case SectionReadStatus.MoreEvents:
            ourLogger.Trace($"{nameof(ReadServiceSection)} ReadStatus.{nameof(SectionReadStatus.MoreEvents)}");
            break;
          case SectionReadStatus.NoEvents:
            ourLogger.Trace($"{nameof(ReadServiceSection)} ReadStatus.{nameof(SectionReadStatus.NoEvents)}");
            return SectionReadStatus.NoEvents;
          case SectionReadStatus.Finished:
            ourLogger.Trace($"{nameof(ReadServiceSection)} ReadStatus.{nameof(SectionReadStatus.Finished)}");
            myWasFinishedSignalReceived = true;

            return SectionReadStatus.MoreEvents;
        }
      }

      ourLogger.Trace($"ReadRuntimeEvents ReadStatus.{nameof(SectionReadStatus.MoreEvents)}");
      return SectionReadStatus.NoEvents;
    }

    /// <summary>
    /// Computes the kernel read limit in raw ticks and requires a session start, since the timer
    /// resolution comes from it. Example with Resolution 10,000,000 and threshold 3: 30,000,000
    /// ticks are subtracted from the current counter, and the larger of that value and
    /// lastReadTimestamp is used.
    /// </summary>
    private ulong GetTimeStampWithThreshold(ulong lastReadTimestamp, UInt32 thresholdInSeconds)
    {
      // At session end ETW session is flushing buffers for last 1..1000 ms
      // (it is controlled by FlushTimer during session start)
      // So, some ProfilerUnmanagedToManagedTransitionToNewThread events are arrived after
      // Kernel events, so we should read raw events with some threshold, so 3 sec
      switch (myRuntimeTimerResolution)
      {
        case null:
          throw new InvalidOperationException();

        // A var pattern matches any remaining value, which here is a non-null resolution.
        case var timerResolution:
        {
          var rawEventsThreshold = timerResolution.Value.Resolution * thresholdInSeconds;
          var envelope = QueryPerformanceCounter() - rawEventsThreshold;
          // The limit never falls below the last runtime timestamp, so kernel events up to the
          // runtime position are always readable.
          return Math.Max(lastReadTimestamp, envelope);
        }
      }
    }

    /// <summary>
    /// Reads the raw performance counter through the Win32 call. That call returns zero on failure,
    /// which is turned into an exception here.
    /// </summary>
    private static ulong QueryPerformanceCounter()
    {
      unsafe
      {
        var lpPerformanceCount = stackalloc UInt64[1];
        if (Kernel32Dll.QueryPerformanceCounter(lpPerformanceCount) == 0)
        {
          throw new InvalidOperationException("Could not read the performance counter value.");
        }

        return *lpPerformanceCount;
      }
    }

    /// <summary>
    /// Without a weak sequence points reader, events are merged by timestamp in batches until every
    /// processor is empty (NoEvents) or 100 ms have passed (MoreEvents). With a reader, each
    /// sequence point advances every processor to its recorded offset, and the same 100 ms slice
    /// applies.
    /// </summary>
    private SectionReadStatus ReadRuntimeProviderEvents(CancellationToken cancellationToken)
    {
      if (myEventPipeWeakSequencePointsReader == null)
      {
        var stopwatch = Stopwatch.StartNew();
        while (ReadProcessorEvents(cancellationToken))
        {
          if (stopwatch.Elapsed > ourEventPipeWeakSequencePointsProcessingInterval)
          {
            ourLogger.Trace($"{nameof(myEventPipeWeakSequencePointsReader)} ReadStatus.{nameof(SectionReadStatus.MoreEvents)}");
            return SectionReadStatus.MoreEvents;
          }
        }
      }
      else
      {
        // Each sequence point holds one offset per section type. Every processor handles its
        // events up to the offset found through the weak map, and the largest returned timestamp
        // becomes the last event timestamp.
        var stopwatch = Stopwatch.StartNew();
        while (myEventPipeWeakSequencePointsReader.TryProcessEvent())
        {
          for (var processorIndex = 0; processorIndex < myEventsProcessors.Length; ++processorIndex)
          {
            var myWeakMapIndex = myEventPipeWeakSequencePointsWeakMap[processorIndex];
            var lastTimestamp = myEventsProcessors[processorIndex]
              .ProcessEventsUntilOffset(myEventPipeWeakSequencePointsReader.Data[myWeakMapIndex]);

            if (myLastEventTimestamp < lastTimestamp)
            {
              myLastEventTimestamp = lastTimestamp;
            }
          }

          // The target is told about the sequence point only after every processor has reached it.
          myEventsTarget.OnEventPipeSequencePoint.Fire(myEventPipeWeakSequencePointsReader.Timestamp);

          if (stopwatch.Elapsed > ourEventPipeWeakSequencePointsProcessingInterval)
          {
            ourLogger.Trace($"{nameof(myEventPipeWeakSequencePointsReader)} ReadStatus.{nameof(SectionReadStatus.MoreEvents)}");
            return SectionReadStatus.MoreEvents;
          }
        }

        // After a stop, no more sequence points will cover the tail, so each processor handles
        // everything it has left.
        if (myWasFinishedSignalReceived)
        {
          foreach (var processor in myEventsProcessors)
          {
            processor.ProcessEventsUntilOffset(UInt64.MaxValue);
          }
        }

        // additionally flush debugger worker queue
        if (myDebuggerWorkerEventsProcessor != null)
        {
          // Every pending debugger worker event is handled until no current timestamp is
          // available.
          while (myDebuggerWorkerEventsProcessor.TryGetCurrentEventTimestamp(out var debuggerWorkerTimestamp))
          {
            myDebuggerWorkerEventsProcessor.ProcessEvent();
          }
        }
      }

      return SectionReadStatus.NoEvents;
    }

    /// <summary>
    /// Picks the processor whose current event has the smallest timestamp, handles that event and
    /// records its timestamp. Strict comparison sends ties to the lower index. Example: current
    /// timestamps [50, 30, 30] select index 1.
    /// </summary>
    private bool ReadProcessorEvent()
    {
      var timestamp = UInt64.MaxValue;
      int? minIndex = null;

      foreach (var processor in myEventsProcessors)
      {
        processor.TryGetCurrentEventTimestamp(out var processorTimeStamp);
      }

      for (var i = 0; i < myEventsProcessors.Length; ++i)
      {
        if (myEventsProcessors[i].TryGetCurrentEventTimestamp(out var currentTimestamp)
            && timestamp > currentTimestamp)
        {
          minIndex = i;
          timestamp = currentTimestamp;
        }
      }

      if (minIndex != null)
      {
        myEventsProcessors[minIndex.Value].ProcessEvent();
        myLastEventTimestamp = timestamp;
      }

      return minIndex != null;
    }

    /// <summary>
    /// Service events read after the session start. Start events here are logged as errors and
    /// skipped. Both stop kinds end reading with Finished. Unlike in ProcessSessionStart, a
    /// profiler stop event is only traced and skipped.
    /// </summary>
    private SectionReadStatus ReadServiceSection()
    {
      while (myServiceSectionReader.TryProcessEvent())
      {
        switch (myServiceSectionReader.Buffer.EventId)
        {
          case EventId.SessionStartId1:
          case EventId.SessionStartId11V1:
            myLogger.Error($"Unexpected service event: {myServiceSectionReader.Buffer.EventId}");
            break;

          case EventId.SessionStopId3:
            myLogger.Verbose("SessionStop event arrived");
            return SectionReadStatus.Finished;

          // The stop reason is stored and sent to statistics before Finished is returned, so it is
          // set before StreamingFinished can fire.
          case EventId.SessionStopId12V1:
            {
              myStopReason.Value =
                (CollectorSessionStopReason)myServiceSectionReader.Buffer.SessionStopId12V1.StopReason;
              myStatistics?.StreamingStopReason(
                (CollectorSessionStopReason)myServiceSectionReader.Buffer.SessionStopId12V1.StopReason);
              myLogger.Verbose("SessionStopV1 event arrived");
              return SectionReadStatus.Finished;
            }

          // The main thread notice is forwarded with the event's own tick, not the current time.
          case EventId.MainThreadId4:
            myLogger.Verbose("MainThreadId4 event arrived");
            myEventsTarget.OnMainThread.Fire(myServiceSectionReader.Buffer.SystemData.Tick,
              new MainThreadEvent(myServiceSectionReader.Buffer.MainThreadId4.ThreadId));
            break;
          case EventId.ProfilerSessionStartIdV0:
          case EventId.ProfilerSessionStopId:
          case EventId.ProfilerMainThreadId:
          case EventId.ThreadNameId5:
          case EventId.ProfilerDecimalFrequency:
          case EventId.ProfilerConsoleTimelineMarker:
          case EventId.ProfilerTriggerWindowTimelineMarker:
          case EventId.ProfilerCheckInstancesTimelineMarker:
          case EventId.ProfilerMonotonicFrequency:
            myLogger.Trace($"Unexpected service event: {myServiceSectionReader.Buffer.EventId}");
            break;
          // An unlisted id throws from inside the scheduled read, which fails the running phase
          // and ends streaming through HandleStreamingAsync's general catch.
          default:
            myLogger.Error($"Unknown service event: {myServiceSectionReader.Buffer.EventId}");
            throw new ArgumentOutOfRangeException();
        }
      }

      myLogger.Trace($"No events arrived on pid: {myPid}");
      return SectionReadStatus.NoEvents;
    }
  }
}
