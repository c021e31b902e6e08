/*
 * Decides, as each profiled process session starts, whether it is monitored, and if so sets up its
 * scopes and returns the parameters for collecting events. Each monitored session gets a result
 * lifetime, nested in the facade lifetime and stored by session id, so that a DiscardSession
 * request from the protocol model can end it later. The result lifetime owns the pid tracking, the
 * storage lock, the result scope and, for managed processes, a nested run lifetime that ends once
 * the run scope reports it has finished. Child, filtered and native sessions get default
 * parameters, and managed ones get flags built from the shared settings.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataSessionScope;
using DPA.Core.Session;
using DPA.Core.SolutionComponents;
using DPA.Monitoring.Assembler;
using DPA.Core.Processing;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Monitoring.Services
{
  public class MonitoringProcessorFacade : IProcessorFacade
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<MonitoringProcessorFacade>();

    private readonly IMonitoringSharedSettings mySettingsService;
    private readonly IMonitoringSessionScopeFactory myMonitoringSessionScopeFactory;
    private readonly IMonitoringSolutionStatistics myMonitoringSolutionStatistics;
    private readonly Lifetime myLifetime;
    private readonly MonitoringProtocolModel myProtocolModel;
    /// <summary>
    /// Holds result lifetime definitions by session id. Disposing one on DiscardSession ends every
    /// scope bound to that session's result lifetime.
    /// </summary>
    private readonly ConcurrentDictionary<long, LifetimeDefinition> mySessionResultLifetimes = new ConcurrentDictionary<long, LifetimeDefinition>();

    public MonitoringProcessorFacade([NotNull] IMonitoringSharedSettings settingsService, MonitoringProtocolModel monitoringProtocolModel, IMonitoringSessionScopeFactory monitoringSessionScopeFactory, IMonitoringSolutionStatistics monitoringSolutionStatistics, Lifetime lifetime)
    {
      mySettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
      myMonitoringSessionScopeFactory = monitoringSessionScopeFactory;
      myMonitoringSolutionStatistics = monitoringSolutionStatistics;
      myLifetime = lifetime;
      myProtocolModel = monitoringProtocolModel;

      // Listens as long as the facade lives. An id with no stored definition, such as that of a
      // filtered session, is ignored.
      monitoringProtocolModel.DiscardSession.Advise(lifetime, id =>
      {
        if (mySessionResultLifetimes.TryGetValue(id, out var disposer))
        {
          disposer.Dispose();
        }
      });
    }

    public async Task<CollectorParameters> SessionStarting(IProcessorFacade.SessionStartingArgs sessionStartingArgs, IDataSession dataSession, ProcessLifetime processLifetime)
    {
      var sessionId = (long) dataSession.MediatorSessionId;

      ourLogger.Verbose($"{nameof(SessionStarting)} sessionId: {sessionId}");

      // Child processes are never monitored, and the reason is recorded in the session statistics.
      if (sessionStartingArgs.IsChild)
      {
        ourLogger.Verbose($"Don't monitor childs sessionId: {sessionId}");
        dataSession.SessionStatistics.MonitoringProcessFiltered(MonitoringFilterReason.ChildProcess);
        return default;
      }
      
      // Disabled turns monitoring off, and StartWithoutDebugging lets only debugged sessions
      // through. So a debugged session reaches this point only in Disabled mode and is reported as
      // NoDebugMonitoring, and any other is reported as NoRunMonitoring.
      if (mySettingsService.StartMode.Value == MonitoringStartMode.Disabled
          || (mySettingsService.StartMode.Value == MonitoringStartMode.StartWithoutDebugging && !sessionStartingArgs.UnderDebug))
      {
        ourLogger.Verbose($"Monitoring disabled sessionId: {sessionId}");
        dataSession.SessionStatistics.MonitoringProcessFiltered(sessionStartingArgs.UnderDebug
          ? MonitoringFilterReason.NoDebugMonitoring
          : MonitoringFilterReason.NoRunMonitoring);
        return default;
      }
      
      // Nested in the facade lifetime, so shutting the facade down ends every session's result
      // lifetime.
      var monitoringLifetимeDef = Lifetime.Define(myLifetime, $"MonitoringResultSession {sessionId}");
      var protocolSession = new ProtocolSession(sessionId, sessionStartingArgs.UnderDebug);
      
      // Keeps the protocol session's Pid in step with the process id while the result lifetime
      // lasts.
      processLifetime.ProcessId.Change.Advise_NewNotNull(monitoringLifetимeDef.Lifetime, x =>
      {
        protocolSession.Pid.Value = x.New;
      });

      protocolSession.SnapshotPath.Value = dataSession.StreamingStorage.StorageFilePath.FullPath;

      if (PlatformUtil.IsRunningUnderWindows)
      {
        // Windows only: the storage stays locked until the session is discarded or the facade
        // ends.
        dataSession.StreamingStorage.LockSession(monitoringLifetимeDef.Lifetime);
      }

      mySessionResultLifetimes.TryAdd(sessionId, monitoringLifetимeDef);

      var sessionStatistics = myMonitoringSolutionStatistics.CreateNewSession();
      
      sessionStatistics.OnSessionStarted(sessionStartingArgs.IsNative);
      // The result scope is built before the protocol session is added to the model, so it exists
      // once the session becomes visible.
      var sessionResult = myMonitoringSessionScopeFactory.CreateSessionResultScope(monitoringLifetимeDef.Lifetime, sessionStartingArgs, protocolSession, sessionStatistics, processLifetime, dataSession);
      
      myProtocolModel.Sessions.Add(sessionId, protocolSession);
      
      // This scope ends with whichever ends first: the facade lifetime or the process lifetime.
      myMonitoringSessionScopeFactory.CreatSessionRunProcessScope(Lifetime.Intersect(myLifetime, processLifetime.Lifetime), sessionResult);
      // Native sessions keep their result and run-process scopes but get no .NET run scope and
      // default parameters.
      if (sessionStartingArgs.IsNative)
      {
        ourLogger.Verbose($"Monitoring native sessionId: {sessionId}");
        return default(CollectorParameters);
      }
      
      // A child of the result lifetime, so the run can end on Finished while the results stay
      // available.
      var sessionRunLifetimeDefinition = Lifetime.Define(monitoringLifetимeDef.Lifetime, $"MonitoringSession {sessionId}");
      var sessionRun = myMonitoringSessionScopeFactory.CreatSessionRunNetScope(sessionRunLifetimeDefinition.Lifetime, sessionResult, dataSession);
      // AdviseUntil drops the handler once it returns true, so the run lifetime is terminated on
      // the first true value only.
      sessionRun.Finished.AdviseUntil(myLifetime, isFinished =>
      {
        if (isFinished)
        {
          sessionRunLifetimeDefinition.Terminate();
          ourLogger.Verbose($"Finished received sessionId: {sessionId}");
        }
          
        return isFinished;
      });
        
      
      // These two flags are always set, and each enabled inspection ORs in its own flags. For
      // example, with only GC pressure enabled the result is DispatchDebugger | CSwitch | Gc.
      var flags = CollectFlags.DispatchDebugger | CollectFlags.CSwitch;
      
      if (mySettingsService.IsEnabledKernelProvider.Value)
        flags |= CollectFlags.AllKernelFlags;

      if (mySettingsService.IsEnabledUiFreezeInspection.Value)
        flags |= CollectFlags.Win32k;

      if (mySettingsService.IsEnabledGcPressureInspection.Value)
        flags |= CollectFlags.Gc;

      if (mySettingsService.IsEnabledSqlCommandDurationInspection.Value)
        flags |= CollectFlags.AllSqlFlags;
      
      var collectResult = new CollectorParameters(flags, mySettingsService.RefreshInterval.Value, mySettingsService.MetricsProviderInfo.Value, mySettingsService.EventCountersProviders.Value);
      
      ourLogger.Verbose($"sessionId: {sessionId} result");

      return collectResult;
    }
  }
}
