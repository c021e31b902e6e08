// Plays the IDE for the DPA backend process (040): serves the frontend's protocol with the DpaRiderModel, starts the
// backend through 037's starter and facade over the protocol stand-in's socket wire, turns DPA and monitoring on in
// the solution's protocol model (the IDE's DPA settings through 037's setters), prints the backend's DpaReady and
// MonitoringReady, opens the configuration's processing scope through 037's stub, asks the backend before starting a
// .NET process and prints the collector parameters it answers, attaches to the backend process and prints its
// monitoring session;
// plays that process's runtime writing DpaCollector's session into the streaming file it was handed and prints the
// issues 041's loaders read from the protocol's maps, then again with a threshold lowered and a method filtered out;
// and, with monitoring on debug only, shows a plain run getting no monitoring parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Util;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents.DPA;
using JetBrains.Application.Components;
using JetBrains.Application.Settings;
using JetBrains.ProjectModel;
using DPA.Core.Processing;
using JetBrains.DataFlow;
using JetBrains.DPA.Ide.Core.DpaProcessingScope;
using JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend;
using DPA.Core.Presentation;
using DPA.Core.SolutionComponents;
using DPA.Core.Processing.Impl;
using CollectorControllerMode = DPA.Core.DataCollector.CollectorControllerMode;
using DPA.Monitoring.Counters;
using JetBrains.Application.Processes;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.Collections.Viewable;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;

namespace Host.Jobs
{
  public partial class DpaBackendJob : IHostJob
  {
    public string Name => "dpa-backend";

    public string Usage => "[monitoring] [<database folder>]: with monitoring, the backend renders its monitoring window for the IDE (needs an X display: DISPLAY, or Xvfb on the PATH) and two of its frames are saved; else starts the DPA backend process; its answers before a process starts or is attached, the issues of a started process's events as the IDE reads them, thresholds and filters";

    public int Run(string[] args)
    {
      if (args.FirstOrDefault() == "monitoring") return RunMonitoring(args.Skip(1).ToArray());
      var database = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "dpa-backend-job"));
      Directory.CreateDirectory(database);
      using var definition = new LifetimeDefinition();
      var settings = IdeSettings(definition.Lifetime);
      var (frontend, backend) = Start(definition.Lifetime, FileSystemPath.Parse(database), settings);
      Console.WriteLine($"backend process: {backend.AppState.Value}");
      var ready = WaitUntil(() => frontend.DpaReady.Value && frontend.MonitoringReady.Value, TimeSpan.FromSeconds(60));
      Console.WriteLine($"DpaReady: {frontend.DpaReady.Value}, MonitoringReady: {frontend.MonitoringReady.Value}");
      if (!ready) return 3;
      var lifetime = definition.Lifetime;
      // The solution's build configuration gets its processing scope on the backend, as 037's stub asks for it.
      var scope = OpenProcessingScope(lifetime, backend);
      Console.WriteLine($"processing scope of {Configuration.Name}: {scope.ProcessingState.Value}");
      // The issues the backend stored in the database folder in earlier runs come back once its scope is ready.
      var issues = LoadIssues(lifetime, backend.ProtocolSolution, scope);
      PrintIssues("issues stored by earlier runs", issues);

      // The frontend asks before it starts a .NET process: the answer carries the collector's parameters.
      var result = ProcessStarting(lifetime, frontend, typeof(DpaBackendJob).Assembly.Location);
      Print("ProcessStarting", result);
      var monitored = WaitUntil(() => frontend.Monitoring.Value.Sessions.ContainsKey((long) result.MediatorSessionId), TimeSpan.FromSeconds(10));
      Console.WriteLine($"monitoring session {(long) result.MediatorSessionId}: {(monitored ? frontend.Monitoring.Value.Sessions[(long) result.MediatorSessionId].SnapshotPath.Value : "none")}");

      // It attaches to a running process: the local collector takes it at once. The started process above is played by
      // this host, so the attached one is another: the backend, the owner of the streaming file.
      var attached = ProcessAttach(lifetime, frontend, result.StreamingFileHandleOwnerPid, Environment.ProcessPath);
      Print("ProcessAttach", attached);
      WaitUntil(() => frontend.Monitoring.Value.Sessions.ContainsKey((long) attached.MediatorSessionId), TimeSpan.FromSeconds(10));
      Console.WriteLine($"monitoring session {(long) attached.MediatorSessionId}: " + (frontend.Monitoring.Value.Sessions.TryGetValue((long) attached.MediatorSessionId, out var attachedSession)
        ? $"pid {attachedSession.Pid.Value}, {attachedSession.SnapshotPath.Value}" : "none"));
      // The started process's runtime (played by DpaCollector) writes its events into the streaming file it was handed.
      FeedStreamingFile(lifetime, result);
      WaitUntil(() => issues.Count >= 3, TimeSpan.FromSeconds(30));
      PrintIssues("issues in the protocol's maps, read by the loaders", issues);

      // The IDE's options change the backend's ready issues: a lower closure threshold adds one, a filter drops one.
      backend.Scheduler.Queue(() => settings.Build<IThresholdSettings>().SetThreshold(IssueType.AllocationClosure, 100 * 1024));
      WaitUntil(() => issues.Count == 4, TimeSpan.FromSeconds(10));
      PrintIssues("closure threshold lowered to 100 KB", issues);
      backend.Scheduler.Queue(() => ((FilterSettings) settings.Build<IFilterSettings>()).AddExcludeFilter(new IssueFilter("*", "*", "*", "ReadReport")));
      WaitUntil(() => issues.Count == 3, TimeSpan.FromSeconds(10));
      PrintIssues("methods named ReadReport filtered out", issues);

      // Only debugged runs are monitored now: a plain run gets no monitoring parameters and no monitoring session.
      backend.Scheduler.Queue(() => backend.ProtocolSolution.StartMode.Value = ProtocolMonitoringStartMode.OnDebug);
      WaitUntil(() => !frontend.MonitoringReady.Value, TimeSpan.FromSeconds(5));
      WaitUntil(() => frontend.MonitoringReady.Value, TimeSpan.FromSeconds(30));
      var unmonitored = ProcessStarting(lifetime, frontend, typeof(DpaBackendJob).Assembly.Location);
      Print("ProcessStarting, monitoring on debug only", unmonitored);
      Console.WriteLine($"monitoring session {(long) unmonitored.MediatorSessionId}: {(frontend.Monitoring.Value.Sessions.ContainsKey((long) unmonitored.MediatorSessionId) ? "yes" : "none")}");
      return 0;
    }

    /// <summary>
    /// The frontend's protocol server with its model, then the backend process started by the controller scope's starter
    /// with the port of that server; DPA and monitoring are turned on as the IDE's solution scope does.
    /// </summary>
    public static (DpaRiderModel Frontend, DpaExternalProcess Backend) Start(Lifetime lifetime, FileSystemPath database, Builder settings = null, int renderPort = 0)
    {
      var (frontend, port) = ServeFrontend(lifetime);


      var backend = new DpaExternalProcess(new ReflectionSerializersFacade(), new EventPipeMode(),
        new ViewableProperty<string[]>(Array.Empty<string>()), lifetime);
      backend.ProtocolSolution.DatabasePath.Value = database;
      backend.ProtocolSolution.StartMode.Value = ProtocolMonitoringStartMode.Always;
      backend.ProtocolSolution.DpaEnabled.Value = true;
      // The IDE's DPA settings reach the solution's model through 037's setters.
      settings ??= IdeSettings(lifetime);
      new FrontendThresholdSetterService(settings.Build<IThresholdSettings>(), backend.ProtocolSolution, lifetime);
      new FrontendEnableInspectionsSettingsSetterService(settings.Build<IEnableInspectionsSettings>(), backend.ProtocolSolution, lifetime);
      new FrontendFilterSetterService(settings.Build<IFilterSettings>(), backend.ProtocolSolution, lifetime);
      // The monitoring options the IDE's settings service sends: counters every second.
      backend.ProtocolSolution.CounterProtocolSessionSettings.Value = new CounterProtocolSessionSettings(1000,
        new List<string> { "System.Runtime[cpu-usage,working-set,gc-heap-size]" }, new Dictionary<string, Guid>(), new List<string>(), 1000, 10);
      new DpaExternalProcessStarter(new SequentialScheduler("DpaBackendProtocol"), new JetBrains.Application.Threading.Threading(),
          ExternalProcessKind.Rider, new KeepEnvironment(), new DotNetProcessStartInfoPatcher(), backend, lifetime)
        .Start(lifetime, new ExternalProcessFrontendPorts(port, renderPort));
      WaitUntil(() => backend.AppState.Value != RemoteApplicationState.Initializing, TimeSpan.FromSeconds(60));
      return (frontend, backend);
    }

    public static readonly BuildConfigurationInfo Configuration = new(
      new BuildConfigurationId(SolutionConfigurationsEx.CreateSolutionConfigurationAndPlatform(new RdConfigurationAndPlatform("Debug", "Any CPU"))),
      "Debug | Any CPU");

    /// <summary>The configuration's processing scope in the protocol, added by 037's stub; waits until the backend has it ready.</summary>
    public static DpaProtocolProcessingScope OpenProcessingScope(Lifetime lifetime, DpaExternalProcess backend)
    {
      var scope = new DpaProcessingScopeProtocolStub(lifetime, backend.Scheduler, new ReflectionSerializersFacade(), backend.ProtocolSolution, Configuration)
        .DpaProtocolProcessingScope;
      WaitUntil(() => scope.ProcessingState.Value == ProcessingState.Ready, TimeSpan.FromSeconds(60));
      return scope;
    }

    /// <summary>The frontend's DPA model, served on this machine's protocol server at the port returned.</summary>
    public static (DpaRiderModel Frontend, int Port) ServeFrontend(Lifetime lifetime)
    {
      var scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "Frontend protocol");
      var wire = new SocketWire.Server(lifetime, scheduler, new IPEndPoint(IPAddress.Loopback, 0), "Frontend");
      var protocol = new Protocol("Frontend", new Serializers(), new Identities(IdKind.Server), scheduler, wire, lifetime);
      var frontend = new DpaRiderModel();
      frontend.DpaReady.Advise(lifetime, value => Console.WriteLine($"frontend: DpaReady {value}"));
      frontend.MonitoringReady.Advise(lifetime, value => Console.WriteLine($"frontend: MonitoringReady {value}"));
      scheduler.Queue(() =>
      {
        frontend.BindProtocolModel(protocol, ProtocolModelEx.LinkOf(typeof(DpaRiderModel)), lifetime, JetBrains.Util.Logging.Logger.Root);
        frontend.Monitoring.Value = new MonitoringProtocolModel();
      });
      return (frontend, wire.Port);
    }

    public static ProcessResult ProcessAttach(Lifetime lifetime, DpaRiderModel frontend, int pid, string exePath) =>
      frontend.ProcessAttach.Start(lifetime, new ProcessAttachArgs(new RdConfigurationAndPlatform("Debug", "Any CPU"), false, pid, exePath, false, false))
        .AsTask().Result;

    /// <summary>
    /// Plays the started process's runtime: opens the streaming file through the handle the backend answered with (its
    /// descriptor in the backend process) and appends DpaCollector's session to it at once, as a runtime flushes its
    /// buffers: the session is written to a storage of its own first, so the backend finds all its sections together.
    /// </summary>
    public static void FeedStreamingFile(Lifetime lifetime, ProcessResult result)
    {
      using var target = OpenStreamingFile(result);
      using var bufferDefinition = Lifetime.Define(lifetime, "Runtime buffers");
      var buffer = new StreamingStorage(bufferDefinition.Lifetime);
      var storage = buffer.OpenReadWrite(bufferDefinition.Lifetime);
      DpaCollector.WriteSections(bufferDefinition.Lifetime, storage);
      DpaCollector.WriteEvents(bufferDefinition.Lifetime, storage);
      // Both files begin with the storage's header; what follows it is the session.
      var header = RandomAccess.GetLength(target);
      var session = new byte[RandomAccess.GetLength(buffer.StorageFileHandle) - header];
      RandomAccess.Read(buffer.StorageFileHandle, session, header);
      RandomAccess.Write(target, session, header);
    }

    /// <summary>The streaming file the backend handed over, through its descriptor in the backend process.</summary>
    public static Microsoft.Win32.SafeHandles.SafeFileHandle OpenStreamingFile(ProcessResult result) =>
      File.OpenHandle($"/proc/{result.StreamingFileHandleOwnerPid}/fd/{result.StreamingFileHandle}", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);

    /// <summary>The IDE side's issues: 041's loaders read the processing scope's maps with their strings and stacks.</summary>
    public static DictionaryEvents<IssueId, Issue> LoadIssues(Lifetime lifetime, DpaProtocolSolution solution, DpaProtocolProcessingScope scope)
    {
      var issues = new DictionaryEvents<IssueId, Issue>("Loaded issues");
      var metadata = new InternedLoader(solution, scope, lifetime);
      new ClosureAllocationIssueLoader(metadata, scope, lifetime).Bind(issues);
      new LohAllocationIssueLoader(metadata, scope, lifetime).Bind(issues);
      new TopSohAllocationIssueLoader(metadata, scope, lifetime).Bind(issues);
      new SqlCommandCountIssueLoader(metadata, scope, lifetime).Bind(issues);
      new SqlCommandDurationIssueLoader(metadata, scope, lifetime).Bind(issues);
      return issues;
    }

    private static void PrintIssues(string what, DictionaryEvents<IssueId, Issue> issues)
    {
      Console.WriteLine($"{what}: {issues.Count}");
      foreach (var issue in issues.Values.ToList().OrderBy(issue => issue.Type.ToString()))
        Console.WriteLine($"  {issue.IssueId} {issue.Type}, last {issue.LastOccurrence.Metric} in {issue.LastOccurrence.SessionInfo.Name}, stack: " +
                          string.Join(" <- ", issue.StackTrace.StackFrames.Select(frame => frame.Method.NameParts.ToString())));
    }

    private static void Print(string what, ProcessResult result) =>
      Console.WriteLine($"{what}: {result.Result}, session {result.MediatorSessionId}, flags 0x{result.CollectorSessionArgs.Flags:x}, " +
                        $"refresh interval {result.CollectorSessionArgs.RefreshInterval}, counters {result.CollectorSessionArgs.EventCountersProviders}, " +
                        $"metrics {result.CollectorSessionArgs.Metrics}, streaming file handle {result.StreamingFileHandle} of process {result.StreamingFileHandleOwnerPid}");

    public static ProcessResult ProcessStarting(Lifetime lifetime, DpaRiderModel frontend, string exePath) =>
      frontend.ProcessStarting.Start(lifetime, new ProcessStartingArgs(new RdConfigurationAndPlatform("Debug", "Any CPU"), false, exePath,
        new ProcessStartingEnv(null, null, null, null), null)).AsTask().Result;

    public static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
    {
      var stopwatch = System.Diagnostics.Stopwatch.StartNew();
      while (!condition())
      {
        if (stopwatch.Elapsed > timeout) return false;
        Thread.Sleep(20);
      }
      return true;
    }

    /// <summary>The IDE's DPA settings (035's, over the solution's settings store), as the dpa job has them.</summary>
    public static Builder IdeSettings(Lifetime lifetime)
    {
      var shell = new Builder("Shell", new object[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create });
      shell.Treat<ILogger>().AsInstance(JetBrains.Util.Logging.Logger.GetLogger("DPA"));
      shell.Treat<ISolutionStatistics>().AsInstance(new SolutionStatistics(System.Reflection.DispatchProxy.Create<IDpaUsagesCollector, DpaJob.UsagesNotCollected>()));
      var solution = new HostSolution(lifetime, new ComponentContainer(lifetime));
      solution.Register(new InMemorySettingsStore()).Compose();
      return DpaJob.IdeSolution(lifetime, solution, shell);
    }

    private sealed class EventPipeMode : ICollectorControllerMode
    {
      public CollectorControllerMode Mode => CollectorControllerMode.EventPipe;
    }

    private sealed class KeepEnvironment : IExternalProcessEnvironmentMutator
    {
      public void Mutate(IDictionary<string, string> environment) { }
    }
  }
}
