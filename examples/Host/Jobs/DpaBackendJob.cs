// Plays the IDE for the DPA backend process (040): serves the frontend's protocol with the DpaRiderModel, starts the
// backend through 037's starter and facade over the protocol stand-in's socket wire, turns DPA and monitoring on in
// the solution's protocol model, prints the backend's DpaReady and MonitoringReady as they arrive, then asks it
// before starting a .NET process and prints the collector parameters it answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using DPA.Core.DataCollector;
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
  public class DpaBackendJob : IHostJob
  {
    public string Name => "dpa-backend";

    public string Usage => "[<database folder>]: starts the DPA backend process and waits until its DPA and monitoring scopes are ready";

    public int Run(string[] args)
    {
      var database = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "dpa-backend-job"));
      Directory.CreateDirectory(database);
      using var definition = new LifetimeDefinition();
      var (frontend, backend) = Start(definition.Lifetime, FileSystemPath.Parse(database));
      Console.WriteLine($"backend process: {backend.AppState.Value}");
      var ready = WaitUntil(() => frontend.DpaReady.Value && frontend.MonitoringReady.Value, TimeSpan.FromSeconds(60));
      Console.WriteLine($"DpaReady: {frontend.DpaReady.Value}, MonitoringReady: {frontend.MonitoringReady.Value}");
      if (!ready) return 3;
      // The frontend asks before it starts a .NET process: the answer carries the collector's parameters.
      var result = ProcessStarting(definition.Lifetime, frontend, typeof(DpaBackendJob).Assembly.Location);
      Console.WriteLine($"ProcessStarting: {result.Result}, session {result.MediatorSessionId}, flags 0x{result.CollectorSessionArgs.Flags:x}, " +
                        $"refresh interval {result.CollectorSessionArgs.RefreshInterval}, counters {result.CollectorSessionArgs.EventCountersProviders}, " +
                        $"metrics {result.CollectorSessionArgs.Metrics}, streaming file handle {result.StreamingFileHandle} of process {result.StreamingFileHandleOwnerPid}");
      return 0;
    }

    /// <summary>
    /// The frontend's protocol server with its model, then the backend process started by the controller scope's starter
    /// with the port of that server; DPA and monitoring are turned on as the IDE's solution scope does.
    /// </summary>
    public static (DpaRiderModel Frontend, DpaExternalProcess Backend) Start(Lifetime lifetime, FileSystemPath database)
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

      var backend = new DpaExternalProcess(new ReflectionSerializersFacade(), new EventPipeMode(),
        new ViewableProperty<string[]>(Array.Empty<string>()), lifetime);
      backend.ProtocolSolution.DatabasePath.Value = database;
      backend.ProtocolSolution.StartMode.Value = ProtocolMonitoringStartMode.Always;
      backend.ProtocolSolution.DpaEnabled.Value = true;
      // The monitoring options the IDE's settings service sends: counters every second.
      backend.ProtocolSolution.CounterProtocolSessionSettings.Value = new CounterProtocolSessionSettings(1000,
        new List<string> { "System.Runtime[cpu-usage,working-set,gc-heap-size]" }, new Dictionary<string, Guid>(), new List<string>(), 1000, 10);
      new DpaExternalProcessStarter(new SequentialScheduler("DpaBackendProtocol"), new JetBrains.Application.Threading.Threading(),
          ExternalProcessKind.Rider, new KeepEnvironment(), new DotNetProcessStartInfoPatcher(), backend, lifetime)
        .Start(lifetime, new ExternalProcessFrontendPorts(wire.Port, 0));
      WaitUntil(() => backend.AppState.Value != RemoteApplicationState.Initializing, TimeSpan.FromSeconds(60));
      return (frontend, backend);
    }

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
