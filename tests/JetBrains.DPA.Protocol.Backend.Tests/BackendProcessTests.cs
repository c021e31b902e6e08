using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using DPA.Core.DataCollector;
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

namespace JetBrains.DPA.Protocol.Backend.Tests
{
  public class BackendProcessTests
  {
    private static readonly string ourProgram = typeof(Program).Assembly.Location;

    // Job 1: the process the controller scope's starter runs connects to the IDE's servers, and its DPA and
    // monitoring scopes come up once the IDE side turns them on.
    [Fact]
    public void TheStartedBackendConnectsAndItsScopesBecomeReady()
    {
      using var definition = new LifetimeDefinition();
      var (frontend, backend) = StartBackend(definition.Lifetime);
      Assert.Equal(RemoteApplicationState.Running, backend.AppState.Value);
      Assert.True(frontend.DpaReady.Value);
      Assert.True(frontend.MonitoringReady.Value);
    }

    // Job 2: before the IDE starts a .NET process, the backend answers with the collector's parameters and the
    // streaming file the process writes to.
    [Fact]
    public void ProcessStartingAnswersTheCollectorParameters()
    {
      using var definition = new LifetimeDefinition();
      var (frontend, _) = StartBackend(definition.Lifetime);
      var result = frontend.ProcessStarting.Start(definition.Lifetime, new ProcessStartingArgs(new RdConfigurationAndPlatform("Debug", "Any CPU"),
        false, ourProgram, new ProcessStartingEnv(null, null, null, null), null)).AsTask().Result;
      Assert.NotEqual(0UL, result.CollectorSessionArgs.Flags);
      Assert.Equal(1, result.CollectorSessionArgs.RefreshInterval);
      Assert.NotEqual(0, result.StreamingFileHandleOwnerPid);
    }

    private static (DpaRiderModel Frontend, DpaExternalProcess Backend) StartBackend(Lifetime lifetime)
    {
      var scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "Frontend protocol");
      var wire = new SocketWire.Server(lifetime, scheduler, new IPEndPoint(IPAddress.Loopback, 0), "Frontend");
      var protocol = new JetBrains.Rd.Impl.Protocol("Frontend", new Serializers(), new Identities(IdKind.Server), scheduler, wire, lifetime);
      var frontend = new DpaRiderModel();
      scheduler.Queue(() =>
      {
        frontend.BindProtocolModel(protocol, ProtocolModelEx.LinkOf(typeof(DpaRiderModel)), lifetime, JetBrains.Util.Logging.Logger.Root);
        frontend.Monitoring.Value = new MonitoringProtocolModel();
      });
      var backend = new DpaExternalProcess(new ReflectionSerializersFacade(), new EventPipeMode(),
        new ViewableProperty<string[]>(Array.Empty<string>()), lifetime);
      backend.ProtocolSolution.DatabasePath.Value = FileSystemPath.Parse(Directory.CreateTempSubdirectory("dpa-backend").FullName);
      backend.ProtocolSolution.DpaEnabled.Value = true;
      backend.ProtocolSolution.StartMode.Value = ProtocolMonitoringStartMode.Always;
      backend.ProtocolSolution.CounterProtocolSessionSettings.Value = new CounterProtocolSessionSettings(1000,
        new List<string> { "System.Runtime[cpu-usage]" }, new Dictionary<string, Guid>(), new List<string>(), 1000, 10);

      new DpaExternalProcessStarter(new SequentialScheduler("DpaBackendProtocol"), new JetBrains.Application.Threading.Threading(),
          ExternalProcessKind.Rider, new KeepEnvironment(), new DotNetProcessStartInfoPatcher(), backend, lifetime)
        .Start(lifetime, new ExternalProcessFrontendPorts(wire.Port, 0));

      var stopwatch = Stopwatch.StartNew();
      while (!(frontend.DpaReady.Value && frontend.MonitoringReady.Value) && stopwatch.Elapsed < TimeSpan.FromSeconds(60))
        Thread.Sleep(20);
      return (frontend, backend);
    }

    [Fact]
    public void WithoutBackendArgumentsTheProcessExitsWithSuccess()
    {
      var (exitCode, _) = RunProgram();
      Assert.Equal(0, exitCode);
    }

    [Fact]
    public void ABadPortFailsTheProcessWithItsMessage()
    {
      var (exitCode, error) = RunProgram("--backend-port=70000", "--frontend-port=70001");
      Assert.Equal(1, exitCode);
      Assert.Contains("(Parameter 'port')", error);
    }

    private static (int ExitCode, string Error) RunProgram(params string[] arguments)
    {
      var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardError = true, UseShellExecute = false };
      startInfo.ArgumentList.Add(ourProgram);
      foreach (var argument in arguments) startInfo.ArgumentList.Add(argument);
      using var process = Process.Start(startInfo)!;
      var error = process.StandardError.ReadToEndAsync();
      Assert.True(process.WaitForExit(60_000));
      return (process.ExitCode, error.Result);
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
