using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DPA.Core;
using DPA.Core.Assembler;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataSessionScope;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Protocol.Backend.ControllerScope;

public class VsMediator
{
	// ReSharper disable once InconsistentNaming
	private static readonly ILogger ourLogger = Logger.GetLogger<VsMediator>();

	[NotNull] private readonly SequentialScheduler myScheduler;
	[NotNull] private readonly ICollectorControllerProvider myCollectorControllerProvider;
	[NotNull] private readonly IProcessorFacadeProvider[] myProviders;
	[NotNull] private readonly Func<MediatorSessionId> mySessionIdFactory;
	[NotNull] private readonly IChildProcessesMonitor myChildProcessMonitor;
	[NotNull] private readonly Func<MediatorSessionId, ISessionStatistics, Lifetime, IDataSession> myDataSessionScopeFactory;
	private readonly ISolutionStatistics myStatistics;
	private readonly Lifetime myLifetime;

	/// <summary>
	/// Each Next() call terminates the previous monitoring lifetime before handing out a new one,
	/// and the whole chain ends with the constructor's lifetime.
	/// </summary>
	private readonly SequentialLifetimes myMonitoringLifetimes;
	/// <summary>
	/// Parent of every monitor subscription and session lifetime. Only StopMonitoring replaces it,
	/// so sessions created earlier end when it is replaced.
	/// </summary>
	private Lifetime               myCurrentMonitoringLifetime;
	/// <summary>
	/// Null means no devenv monitoring has been started for the current state. StartVsSession uses
	/// this to decide whether to start the root monitor. It is cleared on a configuration change
	/// and when the child process monitor stops being ready.
	/// </summary>
	private VsSessionStart?        myCurrentProtocolSession;

	public VsMediator(
		[NotNull] SequentialScheduler scheduler,
		[NotNull] ICollectorControllerProvider collectorControllerProvider,
		[NotNull] IProcessorFacadeProvider[] providers,
		[NotNull] Func<MediatorSessionId> sessionIdFactory,
		[NotNull] IChildProcessesMonitor childProcessMonitor,
		[NotNull] DpaProtocolSolution dpaProtocolSolution,
		[NotNull] Func<MediatorSessionId, ISessionStatistics, Lifetime, IDataSession> dataSessionScopeFactory,
		[NotNull] ISolutionStatistics statistics,
		Lifetime lifetime
	)
	{
		ourLogger.Verbose("VsMediator");

		myScheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
		myCollectorControllerProvider = collectorControllerProvider ?? throw new ArgumentNullException(nameof(collectorControllerProvider));
		myProviders = providers ?? throw new ArgumentNullException(nameof(providers));
		mySessionIdFactory = sessionIdFactory ?? throw new ArgumentNullException(nameof(sessionIdFactory));
		myChildProcessMonitor = childProcessMonitor ?? throw new ArgumentNullException(nameof(childProcessMonitor));
		myDataSessionScopeFactory = dataSessionScopeFactory ?? throw new ArgumentNullException(nameof(dataSessionScopeFactory));
		myStatistics = statistics ?? throw new ArgumentNullException(nameof(statistics));

		myLifetime = lifetime;
		myMonitoringLifetimes = new SequentialLifetimes(lifetime);
		myCurrentMonitoringLifetime = myMonitoringLifetimes.Next();
		// Processing is requested for the mediator's whole lifetime, independent of the monitoring
		// lifetimes.
		myChildProcessMonitor.RequestProcessing(lifetime);
		myChildProcessMonitor.IsReady.Advise(myLifetime, isReady =>
		{
			// Dropping the record makes later root callbacks reject processes, and makes the next
			// StartVsSession start root monitoring again on the same monitoring lifetime.
			if (isReady == false)
				myCurrentProtocolSession = null;
		});
		// A configuration change queues StopMonitoring on the sequential scheduler, the same queue
		// that terminates session lifetimes, so the swap runs in order with those terminations.
		dpaProtocolSolution.Configuration.Advise(lifetime, _ => myScheduler.Queue(StopMonitoring));

	}

	public void StartVsSession(JetBrains.DPA.Protocol.Core.VsSessionStart vsSessionStart)
	{
		ourLogger.Verbose($"{vsSessionStart}");
		var sessionStatistics = myStatistics.CreateNewSession();
		// The run is recorded before the readiness check, so a rejected start is still counted,
		// here as an environment error.
		sessionStatistics.RunInitiated(vsSessionStart.UnderDebugging ? ExecutionType.Debug : ExecutionType.Profiler, ExecutionMode.Manual);
		if (myChildProcessMonitor.IsReady.Value == false)
		{
			sessionStatistics.SessionFinished(SessionFinishReason.EnvironmentError);
			ourLogger.Verbose("ChildProcessMonitor is not ready");
			return;
		}

		// Checked before overwriting. A second start while a record exists only replaces the
		// record. The already running monitor reads it on its next callback, so the new filter,
		// configuration and statistics take effect without a second monitor. The devenv pid handed
		// to callbacks stays the one captured when monitoring began.
		var noCurrentSession = !myCurrentProtocolSession.HasValue;
		// Rebuilt so the stored record carries the statistics created above rather than those
		// passed in.
		myCurrentProtocolSession = new VsSessionStart(vsSessionStart.ConfigurationInfo, vsSessionStart.DevenvPid, vsSessionStart.UnderDebugging, vsSessionStart.RootProcessFilter, sessionStatistics);
		
		if (noCurrentSession)
		{
			ourLogger.Verbose($"No current monitoring, start new for devenv pid: {vsSessionStart.DevenvPid}");
			// Root monitoring is tied to the current monitoring lifetime, so StopMonitoring ends
			// it. Each reported process goes to OnProtocolChildProcess.
			myChildProcessMonitor.StartChildProcessesMonitoring(vsSessionStart.DevenvPid, myCurrentMonitoringLifetime, mi => OnProtocolChildProcess(mi, (uint)vsSessionStart.DevenvPid), () => ourLogger.Verbose("Root monitoring finished"));
		}
	}

	/// <summary>
	/// Starts one session for the process in processStartInfo without monitoring its children.
	/// Unlike the child path, there is no profiler-attached check and no devenv pid is passed to
	/// the collector.
	/// </summary>
	public async Task StartReSharperSessionAsync(BuildConfigurationInfo buildConfigurationInfo, ProcessStartInfo processStartInfo, IReadonlyProperty<bool> processExited)
	{
		var sessionId = mySessionIdFactory();
		var sessionStatistics = myStatistics.CreateNewSession();
		// Nested in the current monitoring lifetime, so a configuration change ends this session
		// too.
		var sessionLifetimeDefinition = myCurrentMonitoringLifetime.CreateNested();
		var logger = ourLogger.GetSublogger($"Mediator_Local_{sessionId}");

		var collectorController = myCollectorControllerProvider.CollectorController.Value;

		// Without a controller, the session is only counted as an environment error and its
		// lifetime ended. No data session is created.
		if (collectorController == null)
		{
			logger.Verbose("no controller available");
			sessionStatistics.SessionFinished(SessionFinishReason.EnvironmentError);
			sessionLifetimeDefinition.Terminate();
			return;
		}
		
		sessionStatistics.SessionCreated((int)sessionId);

		// The process lifetime is a child of the session lifetime. Process exit ends only
		// collection, while the session lifetime lasts until the data session reports finished.
		var processLifetimeDefinition = Lifetime.Define(sessionLifetimeDefinition.Lifetime, "ProcessLifetime");
		var processLifetime = processLifetimeDefinition.Lifetime;

		var dataSession = myDataSessionScopeFactory(sessionId, sessionStatistics, sessionLifetimeDefinition.Lifetime);
		// Only a true value ends the session. Termination is queued on the scheduler rather than
		// run inside the property callback.
		dataSession.SessionFinished.Advise(sessionLifetimeDefinition.Lifetime, isFinished =>
		{
			if (!isFinished) return;
			logger.Verbose("SessionFinished received");
			myScheduler.Queue(() =>
			{
				sessionLifetimeDefinition.Terminate();
				logger.Verbose("Session lifetime terminated");
			});
		});
		dataSession.StartSession();

		var stopReason = new ViewableProperty<CollectorSessionStopReason>(CollectorSessionStopReason.Unknown);

		// Parameters are gathered after StartSession. The facades receive the started data session
		// and a ProcessLifetime built from the process lifetime.
		var collectorParameters = await CollectParameters(new IProcessorFacade.SessionStartingArgs(buildConfigurationInfo, processStartInfo),
			dataSession, new ProcessLifetime(processLifetime, processStartInfo));
		logger.Verbose($"Applied collector parameters: {collectorParameters}");
		
		// The collector writes into the data session's streaming storage through a handle to its
		// storage file created for the current process. Nothing on this path changes stopReason
		// from Unknown.
		await collectorController.CreateClrSessionAsync(processLifetime, processExited, stopReason, collectorParameters, processStartInfo.ProcessId,
				InterProcessHandle.CreateForCurrentProcess(dataSession.StreamingStorage.StorageFileHandle), null);

		// Subscribed only after the CLR session is created. Exit ends the process lifetime and
		// anything the collector or facades tied to it.
		processExited.AdviseOnce(sessionLifetimeDefinition.Lifetime, _ =>
		{
			logger.Verbose("Process exited");
			processLifetimeDefinition.Terminate();
		});
	}

	/// <summary>
	/// Decides, for each devenv child, whether it is a root to collect, using the session record
	/// current at the time of the call. A match records a found root, forks child statistics,
	/// starts its session without awaiting it, begins monitoring its descendants and returns false.
	/// A missing record also returns false. A process the filter rejects returns true, the same
	/// value the descendant callback returns for every process.
	/// </summary>
	private bool OnProtocolChildProcess([NotNull] MonitoringProcessInfo monitoringProcessInfo, uint? devEnvPid)
	{
		ourLogger.Verbose($"On vs child process: {monitoringProcessInfo}");
		if (!myCurrentProtocolSession.HasValue)
		{
			ourLogger.Verbose("No current session");
			return false;
		}

		var (buildConfigurationInfo, _, underDebugging, rootProcessFilter, rootSessionStatistics) = myCurrentProtocolSession.Value;
		
		if (rootProcessFilter.IsValidProcess(monitoringProcessInfo))
		{
			ourLogger.Verbose($"Accept child process: {monitoringProcessInfo}");
			rootSessionStatistics.RootProcessFound();
			var childSessionStatistics = rootSessionStatistics.RootSessionForked();
			childSessionStatistics.RootProcessSessionStart();
			TaskEx.NoAwait(HandleChildSessionAsync(monitoringProcessInfo, underDebugging, buildConfigurationInfo, childSessionStatistics, devEnvPid));
			// Descendants are tracked against the root statistics, not the forked child
			// statistics.
			StartChildProcessMonitoring(monitoringProcessInfo.ProcessId, devEnvPid, buildConfigurationInfo, rootSessionStatistics);
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Every process the monitor reports for pid gets its own session without filtering. Its
	/// statistics fork through ChildSessionForked from the given statistics, and debug is passed as
	/// false.
	/// </summary>
	private void StartChildProcessMonitoring(int pid, uint? devEnvPid, BuildConfigurationInfo buildConfigurationInfo, ISessionStatistics sessionStatistics)
	{
		sessionStatistics.ChildMonitoringStarted();
		myChildProcessMonitor.StartChildProcessesMonitoring(pid, myCurrentMonitoringLifetime,
			childMonitoringProcessInfo =>
			{
				var childSessionStatistics = sessionStatistics.ChildSessionForked();
				childSessionStatistics.ChildSessionStart();
				TaskEx.NoAwait(HandleChildSessionAsync(childMonitoringProcessInfo, false, buildConfigurationInfo, childSessionStatistics, devEnvPid));
				return true;
			}, () => ourLogger.Verbose($"Childs monitoring finished for process: {pid}"));
	}

	/// <summary>
	/// Next() terminates the old monitoring lifetime, ending every monitor subscription and session
	/// nested in it. Clearing the record makes the next StartVsSession begin root monitoring on the
	/// fresh lifetime.
	/// </summary>
	private void StopMonitoring()
	{
		ourLogger.Verbose("StopMonitoring");
		myCurrentMonitoringLifetime = myMonitoringLifetimes.Next();
		myCurrentProtocolSession = null;
	}

	/// <summary>
	/// Runs one session for a process found by monitoring. It follows the same sequence as
	/// StartReSharperSessionAsync, plus the profiler check and the devenv pid handed to the
	/// collector.
	/// </summary>
	private async Task HandleChildSessionAsync([NotNull] MonitoringProcessInfo monitoringProcessInfo, bool debug,
		[NotNull] BuildConfigurationInfo buildConfigurationInfo,
		ISessionStatistics sessionStatistics, uint? devEnvPid)
	{
		var sessionId = mySessionIdFactory();
		var sessionLifetimeDefinition = myCurrentMonitoringLifetime.CreateNested();
		var sessionLifetime = sessionLifetimeDefinition.Lifetime;
		var logger = ourLogger.GetSublogger($"Mediator_Local_{sessionId}");

		var processExited = monitoringProcessInfo.IsProcessExited;
		// A process already under a profiler when it started is stopped at once.
		var isProfilerAttached = monitoringProcessInfo.ProcessStartInfo.IsUnderProfiling ? new ViewableProperty<bool>(true) : null;

		var collectorController = myCollectorControllerProvider.CollectorController.Value;

		if (collectorController == null)
		{
			logger.Verbose("no controller available");
			sessionStatistics.SessionFinished(SessionFinishReason.EnvironmentError);
			sessionLifetimeDefinition.Terminate();
			return;
		}

		var processLifetimeDefinition = Lifetime.Define(sessionLifetime, "ProcessLifetime");
		var processLifetime = processLifetimeDefinition.Lifetime;

		var dataSessionInfo = myDataSessionScopeFactory(sessionId, sessionStatistics, sessionLifetimeDefinition.Lifetime);
		dataSessionInfo.SessionFinished.Advise(sessionLifetime, isFinished =>
		{
			if (!isFinished) return;
			logger.Verbose("SessionFinished received");
			myScheduler.Queue(() =>
			{
				sessionLifetimeDefinition.Terminate();
				logger.Verbose("Session lifetime terminated");
			});
		});
		dataSessionInfo.StartSession();

		var stopReason = new ViewableProperty<CollectorSessionStopReason>(CollectorSessionStopReason.Unknown);
		var collectorParameters = await CollectParameters(
			new IProcessorFacade.SessionStartingArgs(buildConfigurationInfo, monitoringProcessInfo.ProcessStartInfo),
			dataSessionInfo,
			new ProcessLifetime(processLifetime, monitoringProcessInfo.ProcessStartInfo));
		
		logger.Verbose($"Applied collector parameters: {collectorParameters}");

		await collectorController.CreateClrSessionAsync(processLifetime, processExited,
			stopReason, collectorParameters, monitoringProcessInfo.ProcessId,
			InterProcessHandle.CreateForCurrentProcess(dataSessionInfo.StreamingStorage.StorageFileHandle),
			devEnvPid);

		// Null when the process was not under profiling, so nothing is subscribed. It is attached
		// after CreateClrSessionAsync so the collector session exists first. The stop reason is
		// set before terminating, so it already reads ProcessUnderProfiling when the process
		// lifetime ends.
		isProfilerAttached?.AdviseOnce(sessionLifetime, _ =>
		{
			logger.Verbose("Disabled by disable monitor");
			stopReason.Value = CollectorSessionStopReason.ProcessUnderProfiling;
			processLifetimeDefinition.Terminate();
		});

		// Either this or the profiler subscription may end the process lifetime first. Terminating
		// an already ended lifetime is what the second one meets.
		processExited.AdviseOnce(sessionLifetime, _ =>
		{
			logger.Verbose("Process exited");
			processLifetimeDefinition.Terminate();
		});
	}

	/// <summary>
	/// Asks each provider's facade in array order, skipping providers whose facade has no value,
	/// and awaits each before the next. Results are folded with Add starting from an empty
	/// CollectorParameters, which is also the result when no facade is available.
	/// </summary>
	private async Task<CollectorParameters> CollectParameters(
		IProcessorFacade.SessionStartingArgs sessionStartingArgs, IDataSession dataSession, ProcessLifetime processLifetime)
	{
		var aggregatedCollectorParameters = new CollectorParameters();
		foreach (var processorFacade in myProviders
					 .Select(p => p.ProcessorFacade.Maybe.ValueOrDefault)
					 .WhereNotNull())
		{
			var collectorParameters = await processorFacade.SessionStarting(sessionStartingArgs, dataSession, processLifetime);
			aggregatedCollectorParameters = aggregatedCollectorParameters.Add(collectorParameters);
		}
			
		return aggregatedCollectorParameters;
	}

	/// <summary>
	/// Same flow as HandleChildSessionAsync for a caller that already holds the data session and
	/// the parameters. It neither creates the data session nor collects parameters, and sessionId
	/// only names the logger.
	/// </summary>
	private async Task StartLocalCollectorSessionAsync(MediatorSessionId sessionId, LifetimeDefinition sessionLifetimeDefinition, int processId,
		[NotNull] CollectorParameters collectorParameters, [NotNull] IDataSession dataSession, [CanBeNull] IReadonlyProperty<bool> isProfilerAttached,
		[NotNull] IReadonlyProperty<bool> processExited, ISessionStatistics sessionStatistics, uint? devEnvPid)
	{
		var logger = ourLogger.GetSublogger($"Mediator_Local_{sessionId}");
		var sessionLifetime = sessionLifetimeDefinition.Lifetime;

		var collectorController = myCollectorControllerProvider.CollectorController.Value;

		if (collectorController == null)
		{
			logger.Verbose("no controller available");
			sessionStatistics.SessionFinished(SessionFinishReason.EnvironmentError);
			sessionLifetimeDefinition.Terminate();
			return;
		}

		var processLifetimeDefinition = Lifetime.Define(sessionLifetime, "ProcessLifetime");
		var processLifetime = processLifetimeDefinition.Lifetime;

		// The caller's data session is subscribed and started here, so it must not already have
		// been started for this session lifetime.
		dataSession.SessionFinished.Advise(sessionLifetime, isFinished =>
		{
			if (!isFinished) return;
			logger.Verbose("SessionFinished received");
			myScheduler.Queue(() =>
			{
				sessionLifetimeDefinition.Terminate();
				logger.Verbose("Session lifetime terminated");
			});
		});
		dataSession.StartSession();

		var stopReason = new ViewableProperty<CollectorSessionStopReason>(CollectorSessionStopReason.Unknown);
		logger.Verbose($"Applied collector parameters: {collectorParameters}");
		
		await collectorController.CreateClrSessionAsync(processLifetime, processExited, stopReason, collectorParameters, processId,
			InterProcessHandle.CreateForCurrentProcess(dataSession.StreamingStorage.StorageFileHandle), devEnvPid);

		// Callers pass null for isProfilerAttached when no profiler check is wanted, and then only
		// process exit ends collection.
		isProfilerAttached?.AdviseOnce(sessionLifetime, _ =>
		{
			logger.Verbose("Disabled by disable monitor");
			stopReason.Value = CollectorSessionStopReason.ProcessUnderProfiling;
			processLifetimeDefinition.Terminate();
		});

		processExited.AdviseOnce(sessionLifetime, _ =>
		{
			logger.Verbose("Process exited");
			processLifetimeDefinition.Terminate();
		});
	}
	
	/// <summary>
	/// Snapshot of a VS start request, stored as the current session record. OnProtocolChildProcess
	/// deconstructs it and ignores DevenvPid, using the pid captured by the monitor callback
	/// instead.
	/// </summary>
	public record struct VsSessionStart(
		BuildConfigurationInfo ConfigurationInfo,
		int DevenvPid,
		bool UnderDebugging,
		MonitoringProcessFilter RootProcessFilter,
		ISessionStatistics SessionStatistics
	);
}
