/*
 * Starts dotTrace profiling sessions inside Rider, either from an explicit profile configuration
 * or as a deferred start for a unit test run. Each start creates a session folder, a session
 * tracker, a controller and an active session, and the session's lifetime governs the chain of
 * custom viewers that Build yields to the profiling instance factory. RegisterSolutionDependencies
 * must run before any start, because starting reads the stored host and can-start flag. While a
 * session lifetime is alive the can-start flag stays false. ProfilingStarted publishes the session
 * as the host's active one and moves the snapshot data rules to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.DataContext;
using JetBrains.Application.Notifications;
using JetBrains.Application.Parts;
using JetBrains.Application.Progress;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Collections.Viewable;
using JetBrains.Common.CallTreeStorage;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.SnapshotManagement.Actions;
using JetBrains.Common.Util;
using JetBrains.Common.Util.Shell.Actions;
using JetBrains.Core;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.dotTrace.Ide.Core.UnitTesting.Core.UnitTestRunner;
using JetBrains.DotTrace.Ide.Rider.ShellComponents;
using JetBrains.DotTrace.Sessions;
using JetBrains.DotTrace.Sessions.ShellComponents;
using JetBrains.HabitatDetector;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.ProfilingInstance;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Launcher;
using JetBrains.Profiler.Profile;
using JetBrains.Profiler.Windows.HostParameters;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.ReSharper.UnitTestExplorerInterface;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Logger = JetBrains.Util.Logging.Logger;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local
{
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderSessionLauncher : JetBrains.dotTrace.Ide.Core.UnitTesting.Core.UnitTestRunner.IUnitTestSessionLauncher
  {
    /// <summary>
    /// Key shared by every DotTraceActiveSession and the data-rule registration, so that the
    /// snapshot list context menu resolves its rules through RiderControllerDataRulesProvider.
    /// </summary>
    private const string ControllerSnapshotsId = "ControllerSnapshotList";

    [NotNull] private readonly DotTraceSessionProfilingViewers myDotTraceSessionViewers;
    [NotNull] private readonly ProfilingInstanceFactory myProfilingInstanceFactory;
    [NotNull] private readonly ISessionErrorsHandler myErrorsHandler;
    [NotNull] private readonly ListOfFilesToPreventConnecting myListOfFilesToPreventConnecting;
    [NotNull] private readonly IThreading myThreading;
    [NotNull] private readonly CurrentSessionTrackerBuilder myCurrentSessionTrackerBuilder;
    [NotNull] private readonly IActionDefs myActionDefs;
    [NotNull] private readonly ShellRdDispatcher myDispatcher;
    [NotNull] private readonly RiderLastProfileConfigurationUsed myLastConfigurationUsed;
    [NotNull] private readonly IRecentSnapshotsStorage myRecentSnapshotsStorage;

    /// <summary>
    /// Set only inside the opening action of RegisterSolutionDependencies and cleared when that
    /// lifetime ends, so both are null whenever no host is registered.
    /// </summary>
    private RiderDotTraceHost myCurrentDotTraceHost;
    private IRdCanStartProfiling myCanStartProfiling;

    [NotNull] private readonly RiderControllerDataRulesProvider myDataRulesController;
    /// <summary>
    /// Next terminates the previous lifetime, so only the most recently published session keeps its
    /// snapshot data rules registered.
    /// </summary>
    [NotNull] private readonly SequentialLifetimes myActiveSessionLifetime;

    public RiderSessionLauncher(Lifetime lifetime,
      [NotNull] DotTraceSessionProfilingViewers dotTraceSessionViewers,
      [NotNull] ProfilingInstanceFactory profilingInstanceFactory,
      [NotNull] ISessionErrorsHandler errorsHandler,
      [NotNull] ListOfFilesToPreventConnecting listOfFilesToPreventConnecting,
      [NotNull] IThreading threading,
      [NotNull] CurrentSessionTrackerBuilder currentSessionTrackerBuilder,
      [NotNull] ShellRdDispatcher dispatcher,
      [NotNull] IActionDefs actionDefs,
      [NotNull] ShellDataRulesProvider dataRules,
      [NotNull] RiderLastProfileConfigurationUsed lastConfigurationUsed,
      [NotNull] IRecentSnapshotsStorage recentSnapshotsStorage)
    {
      myDotTraceSessionViewers = dotTraceSessionViewers ??
                                 throw new ArgumentNullException(nameof(dotTraceSessionViewers));
      myProfilingInstanceFactory =
        profilingInstanceFactory ?? throw new ArgumentNullException(nameof(profilingInstanceFactory));
      myErrorsHandler = errorsHandler ?? throw new ArgumentNullException(nameof(errorsHandler));
      myListOfFilesToPreventConnecting = listOfFilesToPreventConnecting ??
                                         throw new ArgumentNullException(nameof(listOfFilesToPreventConnecting));
      myThreading = threading ?? throw new ArgumentNullException(nameof(threading));
      myCurrentSessionTrackerBuilder = currentSessionTrackerBuilder ??
                                       throw new ArgumentNullException(nameof(currentSessionTrackerBuilder));
      myDispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
      myActionDefs = actionDefs;
      myLastConfigurationUsed =
        lastConfigurationUsed ?? throw new ArgumentNullException(nameof(lastConfigurationUsed));
      myRecentSnapshotsStorage = recentSnapshotsStorage ??
                                 throw new ArgumentNullException(nameof(recentSnapshotsStorage));

      // Nested under the component lifetime, so shell shutdown also ends the current session's
      // data-rule registration.
      myActiveSessionLifetime = new SequentialLifetimes(lifetime);
      myDataRulesController = new RiderControllerDataRulesProvider(dataRules);
    }

    /// <summary>
    /// Starts profiling immediately and returns an already completed or faulted RdTask, not one
    /// that tracks the profiled process.
    /// </summary>
    public RdTask<Unit> StartNewSession(ProfileConfiguration configuration)
    {
      var sessionFolder = myDotTraceSessionViewers.CreateSessionFolder();

      var currentSessionTracker = myCurrentSessionTrackerBuilder.Build(sessionFolder);
      var currentSessionController = new CoreEventsControlled(currentSessionTracker, configuration);
      var session = new RiderControllerActiveSession(UIResources.ProfilingApiMessage, myActionDefs,
        myLastConfigurationUsed.Get());
      session.Source.WaitingForText.Value = GetWaitingForText(configuration);

      // This definition is not nested in any lifetime; the callback below ties its termination to
      // the session lifetime so the data handler ends with the session.
      var sessionDataHandlerLifetimeDefinition = Lifetime.Define();
      var sessionDataHandler = BuildSessionDataHandler(sessionDataHandlerLifetimeDefinition.Lifetime,
        currentSessionController);
      // Build is an iterator, so none of its body runs, and the callback is not invoked, until
      // AsArray enumerates the sequence inside StartProfile.
      var customViewer = Build(session, sessionFolder, currentSessionController, sessionDataHandler,
        lt =>
        {
          lt.OnTermination(sessionDataHandlerLifetimeDefinition);
          // Disables further starts until the session lifetime ends; a failure below re-enables
          // them through session.Terminate.
          ProfilingStarting(myCanStartProfiling, lt);
        });
      try
      {
        myProfilingInstanceFactory.StartProfile(configuration, customViewer.AsArray());

        // The controller is told about the session only after StartProfile returns without
        // throwing, and the session is published last.
        currentSessionController.StartNewSession();
        ProfilingStarted(myCurrentDotTraceHost, session);

        return RdTask.Successful(Unit.Instance);
      }
      catch (Exception e)
      {
        Logger.LogExceptionSilently(e);
        myErrorsHandler.FailedProfile(e);
        // The session that never started ends here, which opens the start gate again.
        session.Terminate();
        return RdTask.Faulted<Unit>(e);
      }
    }

    /// <summary>
    /// Enumeration order is the viewer order: cores controller, Rider controller, live snapshot
    /// list, data handler, then session processor. Every subscription is bound to session.Lifetime
    /// and ends with it. The callback runs only after the last item is pulled, so a consumer that
    /// stops early never triggers it.
    /// </summary>
    private IEnumerable<ICustomProfilingViewer> Build(
      [NotNull] RiderControllerActiveSession session,
      [NotNull] FileSystemPath sessionFolder,
      [NotNull] ICurrentSessionController sessionController,
      IProfilerResultsHandler sessionDataHandler,
      [CanBeNull] Action<Lifetime> onProfilingLifetimeReady)
    {
      var coresController = new MeasureProfilerCoresController();
      var riderController = new RiderProfilingController(session.Lifetime, session.Source, sessionController,
        new LogKeeper(), myThreading, myDispatcher, myRecentSnapshotsStorage);
      myDataRulesController.BindToController(riderController);
      // A core command carries a process id and reaches only the cores profiling that process.
      session.Source.CoreCommand.Advise(session.Lifetime,
        command => ExecuteOrQueueCommandOnSpecificCore(coresController, ToCoreCommand(command.Command), command.Pid));

      yield return coresController;
      yield return riderController;

      var liveSnapshotListController = new LiveSnapshotListController(myActionDefs, myRecentSnapshotsStorage,
        myRecentSnapshotsStorage.Snapshots, SnapshotFolderType.Trace);
      yield return liveSnapshotListController;

      yield return sessionDataHandler;

      var sessionProcessor =
        myDotTraceSessionViewers.SessionProcessor(sessionFolder, sessionDataHandler, session.Lifetime);
      yield return sessionProcessor;

      session.Source.SessionCommand.Advise(session.Lifetime,
        command => OnSessionCommandIssued(coresController, riderController, ToCoreCommand(command)));

      onProfilingLifetimeReady?.Invoke(session.Lifetime);
    }

    /// <summary>
    /// Maps each remote command one-to-one onto the measure core command; any other value throws
    /// ArgumentOutOfRangeException inside the subscription that called it.
    /// </summary>
    private static MeasureCoreCommand ToCoreCommand(
      [NotNull] ProfilerCoreCommand command)
    {
      switch (command)
      {
        case ProfilerCoreCommand.Start:
          return MeasureCoreCommand.Start;
        case ProfilerCoreCommand.Detach:
          return MeasureCoreCommand.Detach;
        case ProfilerCoreCommand.GetSnapshot:
          return MeasureCoreCommand.GetSnapshot;
        case ProfilerCoreCommand.Pause:
          return MeasureCoreCommand.Pause;
        case ProfilerCoreCommand.Resume:
          return MeasureCoreCommand.Resume;
        case ProfilerCoreCommand.Terminate:
          return MeasureCoreCommand.Terminate;
        case ProfilerCoreCommand.Kill:
          return MeasureCoreCommand.Kill;
        case ProfilerCoreCommand.PauseDataCollectionIfPossible:
          return MeasureCoreCommand.PauseDataCollectionIfPossible;
        default:
          throw new ArgumentOutOfRangeException(nameof(command), command, null);
      }
    }

    /// <summary>
    /// The selector filters the connected cores by profilee process id. For example, with cores for
    /// processes 1000 and 4242 and pid 4242, only the second core gets the command; with no match
    /// it throws ArgumentException.
    /// </summary>
    private static void ExecuteOrQueueCommandOnSpecificCore(MeasureProfilerCoresController controller, MeasureCoreCommand command, int pid)
    {
      controller.ExecuteOrQueueCommand(command, connectedCores =>
      {
        var cores = connectedCores
          .Where(core => core.ProfileeProcessInfo.ProcessId == pid)
          .ToList();

        if (cores.IsEmpty())
          throw new ArgumentException($"No core with Guid [{pid}] found in the list", nameof(pid));

        return cores;
      });
    }

    /// <summary>
    /// Session-wide commands go to the cores controller without a core filter, unlike
    /// ExecuteOrQueueCommandOnSpecificCore.
    /// </summary>
    private static void OnSessionCommandIssued(
      [NotNull] MeasureProfilerCoresController coresController,
      [NotNull] RiderProfilingController riderController,
      MeasureCoreCommand command)
    {
      // Blocks the thread that delivered the command for one second before acting on it.
      Thread.Sleep(1000);
      if ((command == MeasureCoreCommand.Terminate) || (command == MeasureCoreCommand.Kill))
      {
        // For Terminate and Kill the Rider controller is told to emulate a profiler close before
        // the command is sent to the cores.
        riderController.EmulateCloseProfilerCommand();
      }

      coresController.ExecuteOrQueueCommand(command);
    }

    /// <summary>
    /// Throws if a host is already registered and silently does nothing if either argument is null.
    /// A new host is accepted only after the previous registration lifetime has ended.
    /// </summary>
    public void RegisterSolutionDependencies(Lifetime lifetime, RiderDotTraceHost dotTraceHost,
      IRdCanStartProfiling canStartProfiling)
    {
      if (myCurrentDotTraceHost != null || myCanStartProfiling != null)
        throw new InvalidOperationException("Host already registered");

      if (dotTraceHost == null || canStartProfiling == null)
        return;

      lifetime.Bracket(() =>
      {
        myCurrentDotTraceHost = dotTraceHost;
        myCanStartProfiling = canStartProfiling;
        myCanStartProfiling.CanStartProfiling.Value = true;
      }, () =>
      {
        // The closing action reads the fields before clearing them: it disables starting, removes
        // the active session, ends the current data-rule lifetime and then nulls both fields.
        myCanStartProfiling.CanStartProfiling.Value = false;
        myCurrentDotTraceHost.RdHost.ActiveSession.Value = null;
        myActiveSessionLifetime.TerminateCurrent();
        myCurrentDotTraceHost = null;
        myCanStartProfiling = null;
      });
    }

    /// <summary>
    /// Does not start profiling; it returns a callback that starts profiling when the unit test
    /// runner supplies a configuration. The sub-lifetime is a child of launchLifetime, so ending
    /// the launch ends the data handler and re-enables starting.
    /// </summary>
    public UnitTestProfileSession StartNewSession(Lifetime launchLifetime)
    {
      var sessionFolder = myDotTraceSessionViewers.CreateSessionFolder();
      var currentSessionTracker = myCurrentSessionTrackerBuilder.Build(sessionFolder);
      var subLifetime = launchLifetime.CreateSubLifetime("StartNewSession");
      var currentSessionController = new LifetimeControlled(launchLifetime, currentSessionTracker);
      var session = new RiderControllerActiveSession(UIResources.ProfilingTestsMessage, myActionDefs,
        myLastConfigurationUsed.Get());

      var sessionDataHandler = BuildSessionDataHandler(subLifetime, currentSessionController);

      // Reads myCanStartProfiling now, so a NullReferenceException follows if no host has been
      // registered.
      ProfilingStarting(myCanStartProfiling, subLifetime);
      Func<ProfileConfiguration, IMeasureProfilingInstance>
        startProfilingCallback =
          configuration =>
            StartUnitTestsProfiling(subLifetime, session, configuration, sessionFolder, currentSessionController,
              sessionDataHandler,
              () => { ProfilingStarted(myCurrentDotTraceHost, session); });

      return new UnitTestProfileSession(startProfilingCallback);
    }

    /// <summary>
    /// The data handler is built with options that open any process automatically, and it lives as
    /// long as the given lifetime.
    /// </summary>
    private IProfilerResultsHandler BuildSessionDataHandler(Lifetime lifetime,
      ICurrentSessionController sessionController)
    {
      var options = new ProfileInstanceOptions();
      options.AutoOpenAnyProcess();

      var sessionDataHandler = myDotTraceSessionViewers.SessionController(
        lifetime, options, sessionController, snapshot =>
        {
          myThreading.ExecuteOrQueue("OpenSnapshot", () =>
          {
          });
        });
      return sessionDataHandler;
    }

    /// <summary>
    /// Returns null after logging and reporting the failure if StartProfile throws. On success it
    /// publishes the session, and when the parent lifetime ends it activates the tool window and
    /// kills every core of the instance.
    /// </summary>
    [CanBeNull]
    private IMeasureProfilingInstance StartUnitTestsProfiling(
      [NotNull] Lifetime parentLifetime,
      [NotNull] RiderControllerActiveSession session,
      [NotNull] ProfileConfiguration configuration,
      [NotNull] FileSystemPath sessionFolder,
      [NotNull] LifetimeControlled sessionController,
      [NotNull] IProfilerResultsHandler sessionDataHandler,
      [NotNull] Action profilingStarted)
    {
      // The configuration is only known at callback time, so it is pushed into the controller and
      // the waiting text here instead of in StartNewSession.
      sessionController.SetProfileConfiguration(configuration);
      session.Source.WaitingForText.Value = GetWaitingForText(configuration);

      // No lifetime callback is passed, because ProfilingStarting was already bracketed on the
      // sub-lifetime when the session was created.
      var customViewer = Build(session, sessionFolder, sessionController, sessionDataHandler, null);
      try
      {
        var instance = myProfilingInstanceFactory.StartProfile(configuration, customViewer.AsArray());

        profilingStarted();
        // myCurrentDotTraceHost is read when the lifetime ends, not when this line runs, so it
        // reflects whatever host is registered at that moment.
        parentLifetime.OnTermination(() => myCurrentDotTraceHost.RdHost.ActivateToolWindow(true));
        parentLifetime.OnTermination(() => { instance.KillAllCores(); });

        return instance;
      }
      catch (Exception e)
      {
        Logger.LogExceptionSilently(e);
        myErrorsHandler.FailedProfile(e);
        return null;
      }
    }

    /// <summary>
    /// Sets the flag false now and back to true when the lifetime terminates, so each session
    /// blocks new starts for exactly its own lifetime.
    /// </summary>
    private void ProfilingStarting(IRdCanStartProfiling canStartProfiling, Lifetime lifetime)
    {
      lifetime.Bracket(() => canStartProfiling.CanStartProfiling.Value = false,
        () => canStartProfiling.CanStartProfiling.Value = true);
    }

    private void ProfilingStarted(RiderDotTraceHost host, RiderControllerActiveSession session)
    {
      // Already the active session: the data rules are not rebound and the value is not set again.
      if (host.RdHost.ActiveSession.Maybe.ValueOrDefault == session.Source)
        return;

      myActiveSessionLifetime.Next(lt => { myDataRulesController.BindToLifetime(lt); });

      host.RdHost.ActiveSession.Value = session.Source;
    }

    /// <summary>
    /// Conditions are checked in order: web, then CoreCLR, Unity and Mono. For example, a Timeline
    /// configuration on Windows that matches none of these gets StartingTheProfilingSession, while
    /// the same configuration on Linux gets the managed waiting text.
    /// </summary>
    private static string GetWaitingForText(ProfileConfiguration configuration)
    {
      if (configuration.IsWeb())
        return UIResources.WaitingForWeb;

      var waitingForFormat = UIResources.WaitingForXRuntime;
      if (configuration.IsCoreClr())
        return string.Format(waitingForFormat, UIResources.NetOrNetCore);

      if (configuration.IsUnity())
        return string.Format(waitingForFormat, UIResources.Unity20183_OrLater);

      if (configuration.IsMono())
        return string.Format(waitingForFormat, UIResources.Mono);

      if (PlatformUtil.RuntimePlatform != JetPlatform.Windows || !(configuration.Info is TimelineInfo))
        return string.Format(waitingForFormat, UIResources.Managed);

      return UIResources.StartingTheProfilingSession;
    }

    /// <summary>
    /// One IdMap is shared by every controller this launcher builds. Controllers register snapshot
    /// artefacts into it, and the provider resolves ids from it for whichever session lifetime is
    /// currently bound.
    /// </summary>
    private class RiderControllerDataRulesProvider
    {
      private readonly ShellDataRulesProvider myDataRules;
      private readonly IdMap<ILiveRecentSnapshot> myIdMap = new IdMap<ILiveRecentSnapshot>();

      public RiderControllerDataRulesProvider(ShellDataRulesProvider dataRules)
      {
        myDataRules = dataRules;
      }

      public void BindToController([NotNull] RiderProfilingController controller)
      {
        controller.BindDataRuleArtefactsTo(myIdMap);
      }

      public void BindToLifetime([NotNull] Lifetime lt)
      {
        myDataRules.RegisterDataRuleProvider(lt, ControllerSnapshotsId, GetDataRules);
      }

      /// <summary>
      /// Ids missing from the map are skipped. Exactly one RecentSnapshots rule is yielded, even
      /// when no id resolves and the list is empty.
      /// </summary>
      private IEnumerable<IDataRule> GetDataRules(List<string> ids)
      {
        var snapshots = new List<ILiveRecentSnapshot>();
        foreach (var id in ids)
        {
          if (myIdMap.TryGetNode(id, out var snapshot))
          {
            snapshots.Add(snapshot);
          }
        }

        yield return DefaultDataRules.CreateDataRule(RecentSnapshotActionBase.RecentSnapshots,
          snapshots.ToIReadOnlyList<IRecentSnapshot>());
      }
    }

    /// <summary>
    /// Owns a root lifetime that ends either through Terminate or when the remote side calls
    /// TerminateSession; all viewer subscriptions and the start gate hang on it.
    /// </summary>
    private class RiderControllerActiveSession
    {
      public readonly Lifetime Lifetime;

      [NotNull] public readonly DotTraceActiveSession Source;

      private readonly LifetimeDefinition myLifetimeDefinition;

      public void Terminate() => myLifetimeDefinition.Terminate();

      public RiderControllerActiveSession(string apiOrTestMessage, IActionDefs actionDefs,
        ConfigurationView profileConfiguration)
      {
        Source = new DotTraceActiveSession(apiOrTestMessage, ControllerSnapshotsId,
          actionDefs.GetActionId<JetBrains.DotTrace.Ide.Rider.Actions.RiderControllerSnapshotListContextMenu>(),
          profileConfiguration);

        var lifetimeDefinition = new LifetimeDefinition();
        Lifetime = lifetimeDefinition.Lifetime;
        myLifetimeDefinition = lifetimeDefinition;

        // The IsAlive check means a repeated terminate request after the session has ended does
        // nothing; the call returns its input unchanged.
        Source.TerminateSession.Set(@void =>
        {
          if (lifetimeDefinition.Lifetime.IsAlive)
            lifetimeDefinition.Dispose();

          return @void;
        });
      }
    }
  }
}
