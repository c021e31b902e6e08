/*
 * Every way a process comes under analysis funnels into StartSession: started by the IDE, attached
 * to, or spawned as a child of a watched process. Each caller first opens a statistics session and
 * records how the run began. StartSession returns an empty ProcessResult when DPA is disabled,
 * when a local collector is needed but none exists, or when the processors find nothing to
 * collect. Otherwise a process whose pid is already in mySessions gets a session dependent on the
 * existing one. A new session takes the external, delayed-local or immediate-local collector path,
 * and every session lifetime is nested under myLifetime.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DPA.Core.DataCollector;
using DPA.Core.DataSessionScope;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;

namespace DPA.Core.ControllerScope
{
  /// <summary>
  /// The IDE's requests: a process the IDE starts gets its collector parameters and streaming handle back (the
  /// process's runtime writes the events; in ETW mode the local collector takes them instead), a running process
  /// that the IDE attaches to is collected by the local collector at once, and so are the children of both.
  /// </summary>
  public partial class RiderMediator
  {
    public async Task<ProcessResult> OnProcessStarting(BuildConfigurationInfo buildConfigurationInfo, bool debug, string exePath,
      StartingEnvironmentVars vars, IProcessListenerEvents processListenerEvents, int? pid)
    {
      var sessionStatistics = mySolutionStatistics.CreateNewSession();
      sessionStatistics.RunInitiated(debug ? ExecutionType.Debug : ExecutionType.Run, ExecutionMode.Start);
      // Only variables that are set reach the dictionary, so the mode detector sees an unset
      // variable as absent rather than as a null value.
      var environment = new Dictionary<string, string>();
      AddVariable("JETBRAINS_DPA_MODE", vars.DpaMode);
      AddVariable("JETBRAINS_DPA_AGENT_ENABLE", vars.DpaAgentEnable);
      AddVariable("CORECLR_ENABLE_PROFILING", vars.ClrEnableProfiling);
      AddVariable("COR_ENABLE_PROFILING", vars.EnableProfiling);
      var dpaAppliedMode = DpaModeDetector.GetAppliedMode(environment);

      // The collector type is chosen from the controller mode only here; attach and child sessions
      // always use Local.
      var useLocalCollector = myCollectorControllerMode.Mode == CollectorControllerMode.ETW;
      var result = await StartSession(buildConfigurationInfo, new ProcessInfo(exePath, pid), debug, false, false, dpaAppliedMode,
        processListenerEvents, sessionStatistics, useLocalCollector ? SessionCollectorType.Local : SessionCollectorType.External, pid);
      return result;

      // This local function is callable above its declaration and writes into the environment
      // dictionary captured from the enclosing method.
      void AddVariable(string name, string value)
      {
        if (value != null)
          environment[name] = value;
      }
    }

    /// <summary>
    /// Here the mode is read from the running process by its pid rather than from variables.
    /// monitoringOnly turns the statistics mode into AttachMonitoring.
    /// </summary>
    public Task<ProcessResult> OnProcessAttach(BuildConfigurationInfo buildConfigurationInfo, bool debug, int pid, string exePath,
      bool monitoringOnly, bool native, IProcessListenerEvents processListenerEvents)
    {
      var sessionStatistics = mySolutionStatistics.CreateNewSession();
      sessionStatistics.RunInitiated(debug ? ExecutionType.Debug : ExecutionType.Run,
        monitoringOnly ? ExecutionMode.AttachMonitoring : ExecutionMode.Attach);
      return StartSession(buildConfigurationInfo, new ProcessInfo(exePath, pid), debug, monitoringOnly, native, DpaModeDetector.GetAppliedMode(pid),
        processListenerEvents, sessionStatistics, SessionCollectorType.Local, pid);
    }

    /// <summary>
    /// A child of a watched process is collected by the local collector; the answer tells the monitor to follow its
    /// own children too.
    /// </summary>
    private bool HandleChildSession(MonitoringProcessInfo monitoringProcessInfo, BuildConfigurationInfo buildConfigurationInfo,
      ISessionStatistics sessionStatistics)
    {
      var dpaAppliedMode = DpaModeDetector.GetAppliedMode(monitoringProcessInfo.ProcessStartInfo);
      // A disabled child is closed in the statistics at once and false goes back, so no session is
      // started for it.
      if (dpaAppliedMode == DpaAppliedMode.Disabled)
      {
        sessionStatistics.SessionFinished(SessionFinishReason.DpaMode);
        return false;
      }

      sessionStatistics.ChildSessionStart();
      var processListenerEvents = new ProcessListenerEvents();
      // The child has no listener from the IDE, so a fresh one is made. Its ProcessTerminated
      // fires with 0 once the monitor sees the process exit, queued onto myScheduler instead of
      // fired inline, and the subscription ends with the monitor's lifetime.
      monitoringProcessInfo.IsProcessExited.WhenTrue(monitoringProcessInfo.Lifetime,
        _ => myScheduler.Queue(() => processListenerEvents.ProcessTerminated.Fire(0)));
      // The start is not awaited, so true is returned before the session starts. isChild keeps
      // StartSession from setting up another child monitor for this child.
      StartSession(buildConfigurationInfo,
        new ProcessInfo(monitoringProcessInfo.ProcessStartInfo.ImageName, monitoringProcessInfo.ProcessId), false, false, false,
        dpaAppliedMode, processListenerEvents, sessionStatistics, SessionCollectorType.Local, monitoringProcessInfo.ProcessId, true).NoAwait();
      return true;
    }

    private async Task<ProcessResult> StartSession(BuildConfigurationInfo buildConfigurationInfo, ProcessInfo processInfo, bool debug,
      bool monitoringOnly, bool native, DpaAppliedMode dpaAppliedMode, IProcessListenerEvents processListenerEvents,
      ISessionStatistics sessionStatistics, SessionCollectorType collectorType, int? pid, bool isChild = false)
    {
      var sessionId = mySessionIdFactory();
      var logger = ourLogger.GetSublogger($"Mediator_{sessionId.ToString()}");
      // This is returned by every early exit and by the local dependent path; it carries default
      // collector parameters.
      var emptyResult = new ProcessResult(sessionId, new CollectorParameters());
      if (dpaAppliedMode == DpaAppliedMode.Disabled)
      {
        logger.Verbose("DPA is disabled for the process");
        sessionStatistics.SessionFinished(SessionFinishReason.DpaMode);
        return emptyResult;
      }

      var collectorController = myCollectorControllerProvider.CollectorController.Value;
      // Only a Local session needs the controller; an External session goes on even when it is
      // null.
      if (collectorType == SessionCollectorType.Local && collectorController == null)
      {
        logger.Verbose("No collector available");
        sessionStatistics.SessionFinished(SessionFinishReason.NoCollector);
        return emptyResult;
      }

      // A null pid never matches, so existingSession is non-null only when pid has a value.
      var existingSession = pid != null && mySessions.TryGetValue(pid.Value, out var existing) ? existing : (SessionInfo?)null;
      var sessionLifetimeDefinition = Lifetime.Define(myLifetime, $"SessionLifetime for {sessionId.ToString()}");
      var dataSession = myDataSessionScopeFactory(sessionId, sessionStatistics, sessionLifetimeDefinition.Lifetime);
      var processLifetime = new ProcessLifetime(sessionLifetimeDefinition.Lifetime, pid, processListenerEvents);
      // The last argument tells the processors whether this session depends on one already running
      // for the same pid.
      var collectorParameters = await CollectParameters(
        new IProcessorFacade.SessionStartingArgs(buildConfigurationInfo, processInfo, debug, isChild, monitoringOnly, native, existingSession != null),
        dataSession, processLifetime);
      // Unlike the two exits above, the session lifetime already exists here, so it is terminated
      // to release the data session and process lifetime made under it.
      if (collectorParameters.IsEmpty)
      {
        logger.Verbose("Nothing to collect");
        sessionStatistics.SessionFinished(SessionFinishReason.NothingToCollect);
        sessionLifetimeDefinition.Terminate();
        return emptyResult;
      }

      // The collector type is recorded only for sessions that go on to start.
      sessionStatistics.SessionCollectorType(collectorType);
      // A dependent session neither registers nor monitors children; the existing session keeps
      // those roles. collectorParameters is passed by ref, so the debug-event step may change it
      // before a start call uses it.
      if (existingSession is { } existingSessionInfo)
      {
        sessionStatistics.SessionDependend();
        DuplicateSessionUpdateDebugEvents(debug, existingSessionInfo, ref collectorParameters, dataSession, sessionLifetimeDefinition.Lifetime);
        RedirectSessionControlEvents(sessionId, existingSessionInfo, dataSession.ControlEventsController);
        if (collectorType == SessionCollectorType.External)
          return StartExternalCollectorDependentSession(sessionId, collectorParameters, existingSessionInfo, sessionLifetimeDefinition, dataSession);
        // pid.Value cannot fail here, because existingSession is set only when pid has a value.
        StartLocalCollectorDependentSession(sessionId, pid.Value, collectorController, collectorParameters, existingSessionInfo,
          sessionLifetimeDefinition, dataSession, processListenerEvents);
        return emptyResult;
      }

      // RegisterSession below is reached only by Local sessions, never by External ones.
      if (collectorType == SessionCollectorType.External)
      {
        var externalResult = StartExternalCollectorSession(sessionId, collectorParameters, dataSession, sessionLifetimeDefinition,
          processListenerEvents, debug);
        if (!isChild)
          MonitorChildrenOnExternalCollectorSession(processListenerEvents, dataSession.ControlEvents, buildConfigurationInfo, sessionStatistics);
        return externalResult;
      }

      RegisterSession(processListenerEvents, collectorParameters, dataSession, logger, pid);
      // A null pid can come only from OnProcessStarting, never from a child, so child monitoring
      // is set up here without the isChild check.
      if (pid == null)
      {
        var localResult = await StartLocalCollectorSession(sessionId, dpaAppliedMode, collectorController, collectorParameters, dataSession,
          processListenerEvents, sessionLifetimeDefinition);
        MonitorChildrenOnLocalCollectorSession(processListenerEvents, buildConfigurationInfo, sessionStatistics);
        return localResult;
      }

      // A known pid means the process is already running: attach, children, or a start in ETW mode
      // that came with a pid.
      var immediateResult = await StartImmediateCollectorSession(sessionId, dpaAppliedMode, collectorController, collectorParameters,
        dataSession, processListenerEvents, sessionLifetimeDefinition, pid.Value);
      if (!isChild)
        ImmediateMonitorChildrenOnLocalCollectorSession(processListenerEvents, buildConfigurationInfo, sessionStatistics, pid.Value);
      return immediateResult;
    }
  }
}
