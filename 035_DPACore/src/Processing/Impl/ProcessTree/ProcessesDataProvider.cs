/*
 * Reads process start and stop events from a collector's streaming storage and republishes them as
 * signals. Streaming runs only while a collector controller exists and at least one
 * RequestProcessing lifetime is alive. In EventPipe mode nothing is wired and the signals never
 * fire. Each start opens the storage, asks the controller to create a process session writing into
 * it, and launches a loop that drains all available events every 50 ms on the sequential
 * scheduler. IsReady is true while that loop runs, and terminating the gathering lifetime ends
 * both data access and processing.
 */
using System;
using System.Threading.Tasks;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Processes;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing.Impl.ProcessTree
{
  [UsedImplicitly]
  public class ProcessesDataProvider : IProcessesDataProvider
  {
    [NotNull] private readonly SequentialScheduler myScheduler;
    private static readonly ILogger ourLogger = Logger.GetLogger<ProcessesDataProvider>();
    private static readonly TimeSpan ourIdleInterval = TimeSpan.FromMilliseconds(50d);
    /// <summary>
    /// Number of live RequestProcessing lifetimes. Streaming is wanted only while this is above
    /// zero.
    /// </summary>
    private readonly ViewableProperty<int> myProcessingRequestCount = new ViewableProperty<int>(0);
    
    private readonly ViewableProperty<bool> myIsReady = new ViewableProperty<bool>(false);

    public IReadonlyProperty<int> ProcessingRequestCount => myProcessingRequestCount;
    public ISignal<ProcessStart> OnProcessStart { get; }
    public ISignal<ProcessStop> OnProcessStop { get; }
    public IReadonlyProperty<bool> IsReady => myIsReady;

    public ProcessesDataProvider(
      [NotNull] ICollectorControllerProvider collectorControllerProvider, 
      [NotNull] SequentialScheduler scheduler,
      ICollectorControllerMode collectorControllerMode, Lifetime lifetime)
    {
      if (collectorControllerProvider == null) throw new ArgumentNullException(nameof(collectorControllerProvider));
      myScheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
      
      OnProcessStart = new Signal<ProcessStart>();
      OnProcessStop = new Signal<ProcessStop>();

      // The early return leaves IsReady false and the start and stop signals unfired.
      if (collectorControllerMode.Mode == CollectorControllerMode.EventPipe)
      {
        ourLogger.Verbose("Child processes are not under monitoring");
        return;
      }

      // Each StartProcessing call takes Next() from this, which terminates the previous streaming
      // session.
      var gatheringControllerLifetimes = new SequentialLifetimes(lifetime);
      
      // The composed value is true only with a controller present and a request count above zero.
      // Example: the count going 0→1 with a controller present starts processing, and going 1→0
      // terminates the current session.
      collectorControllerProvider.CollectorController.Compose(lifetime, ProcessingRequestCount, (controller, requestCount) => controller != null && requestCount > 0)
        .Change.Advise(lifetime, isReady =>
        {
          if (isReady) StartProcessing();
          else gatheringControllerLifetimes.TerminateCurrent();
        });
      
      void StartProcessing()
      {
        var gatheringControllerLifetime = gatheringControllerLifetimes.Next();
        gatheringControllerLifetime.Id = "ProcessesDataProvider.gatheringControllerLifetime";
        
        // Both definitions stand alone rather than nesting under the gathering lifetime. They are
        // terminated explicitly in order, processing first, so reading stops before the storage's
        // data access lifetime ends.
        var dataAccessLifetimeDefinition = Lifetime.Define("ProcessesDataProvider.DataAccess");
        var processingLifetimeDefinition = Lifetime.Define("ProcessesDataProvider.Processing");
        
        gatheringControllerLifetime.OnTermination(() =>
        {
          ourLogger.Verbose("gatheringControllerLifetime is terminating");
          processingLifetimeDefinition.Terminate();
          dataAccessLifetimeDefinition.Terminate();
          ourLogger.Verbose("gatheringControllerLifetime is terminated");
        });
        
        var context = new Context
        {
          DataAccessLifetime = dataAccessLifetimeDefinition.Lifetime,
          ProcessingLifetime = new AsyncLifetime(processingLifetimeDefinition.Lifetime, "etw processes processing lifetime")
        };
        
        ourLogger.Verbose("StartProcessing");
        var storage = OpenStreaming(context);
        // The session is created asynchronously under the gathering lifetime and is not awaited.
        // It receives the storage's file handle to write into.
        gatheringControllerLifetime.ExecuteAsync(() => collectorControllerProvider.CollectorController.Value.CreateProcessSessionAsync(gatheringControllerLifetime, storage.StorageFileHandle, new ViewableProperty<CollectorSessionStopReason>(CollectorSessionStopReason.Unknown)))
          .NoAwait();
        
        // The polling loop is also started without being awaited.
        HandleStreamingAsync(context).NoAwait();
      }
    }

    public void RequestProcessing(Lifetime lifetime)
    {
      // The count is incremented only if the lifetime is alive, and decremented when it
      // terminates, which keeps increments and decrements balanced.
      lifetime.TryBracket(() => 
        {
          ourLogger.Verbose("Processing request started");
          myProcessingRequestCount.Value++;
        }, 
        () =>
        {
          ourLogger.Verbose("Processing request finished");
          myProcessingRequestCount.Value--;
        }
      );
    }

    private ProcessesStreamingStorage OpenStreaming(Context context)
    {
      var storage = new ProcessesStreamingStorage(context.DataAccessLifetime);
      // Holds a reference to the storage until data access ends.
      context.DataAccessLifetime.KeepAlive(storage);
      
      ourLogger.Verbose("Attaching streaming {0}", storage.StorageFileHandle);
      var globalSection = storage.TakeGlobalSection(context.DataAccessLifetime);
      // The enumerator is kept so that later Read calls pick up sections that appear after the
      // storage was opened.
      context.SectionsEnumerator = globalSection.LoadSections(context.DataAccessLifetime); 
      return storage;
    }

    private async Task HandleStreamingAsync(Context context)
    {
      ourLogger.Verbose("Set IsReady: true");
      // Readiness is raised before the first read.
      myIsReady.Value = true;
      
      ourLogger.Verbose("HandleStreaming");
      var cancellationToken = context.ProcessingLifetime.ToCancellationToken();
      try
      {
        while (context.ProcessingLifetime.IsAlive)
        {
          // When the processing lifetime ends, the delay throws OperationCanceledException, which
          // is caught below and ends the loop normally.
          await Task.Delay(ourIdleInterval, cancellationToken);
          await context.ProcessingLifetime.Start(myScheduler, () =>
          {
            // Keeps reading while Read reports that it consumed an event, so each wake-up empties
            // the backlog.
            while (!cancellationToken.IsCancellationRequested && Read(context))
            {
              // Read until last event
            }
          });
        }
      }
      catch (OperationCanceledException)
      {
        ourLogger.Trace("Operation canceled");
      }
      catch (Exception e)
      {
        ourLogger.Error(e);
        // Any other exception is logged and rethrown to the unobserved task.
        throw;
      }
      
      ourLogger.Verbose("HandleStreamingAsync finished");
      
      ourLogger.Verbose("Set IsReady: false");
      // Reached only after the loop ends or is cancelled.
      myIsReady.Value = false;
    }

    private void UpdateSectionEnumerators(Context context)
    {
      // Every newly announced section is created, but only one of the matching type becomes the
      // read section. A later match replaces an earlier one.
      while (context.SectionsEnumerator.MoveNext())
      {
        var mmfSection = context.SectionsEnumerator.Current.CreateSection(context.DataAccessLifetime);
        if (context.SectionsEnumerator.Current.Type == 20484)
          context.Section = new StreamChunkedRingBufferSection(context.DataAccessLifetime, mmfSection);
      }
    }

    /// <summary>
    /// Returns true when one event was consumed, and false when no section exists yet or it holds
    /// no data.
    /// </summary>
    private bool Read(Context context)
    {
      UpdateSectionEnumerators(context);

      if (context.Section == null)
      {
        ourLogger.Trace("mySection == null");
        return false;
      }

      if (context.Section.HasDataToRead)
      {
        // The event type is read first; the start and stop payloads are then built from the same
        // section.
        var m = ProcessEvent.Read(context.Section);
      
        switch (m.Type)
        {
          case ProcessEventType.ProcessStart:
            OnProcessStart.Fire(new ProcessStart(context.Section));
            break;
          case ProcessEventType.ProcessStop:
            OnProcessStop.Fire(new ProcessStop(context.Section));
            break;
          // A Finished event is consumed and still counts as read, so the drain loop continues.
          case ProcessEventType.Finished:
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }

        ourLogger.Trace("New event arrived");
        return true;
      }

      return false;
    }

    /// <summary>
    /// Per-session state shared by OpenStreaming, the polling loop and Read. Section stays null
    /// until a section of the matching type appears.
    /// </summary>
    private class Context
    {
      public Lifetime DataAccessLifetime;
      public Lifetime ProcessingLifetime;
      public ISectionsEnumerator SectionsEnumerator;
      public StreamChunkedRingBufferSection Section;
    }
  }
}
