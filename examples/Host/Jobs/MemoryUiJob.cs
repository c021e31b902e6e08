// Plays the IDE for the memory profiler plug-in: its backend (016's components, created through the component host) and its
// frontend (the solution's models over a loopback protocol, and the servers the UI process connects to). The frontend asks
// for the profiler UI process, then the backend is asked to run memory profiling of a process of this machine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Environment.Components;
using JetBrains.Application.I18n;
using JetBrains.Application.Install.Installable;
using JetBrains.Application.Processes;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Common.Util.Shell;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.DotMemory.Ide.Rider.Options;
using JetBrains.DotMemory.Ide.Rider.SolutionComponents;
using JetBrains.dotMemory.Resources;
using JetBrains.IDE.UI;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.dotMemory.Shell;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.ProjectModel;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Product;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Host.Jobs
{
  public class MemoryUiJob : IHostJob
  {
    public string Name => "memory-ui";

    public string Usage => "[<file the frontend's file dialog answers>]: starts the memory profiler UI process and runs memory profiling";

    public int Run(string[] args)
    {
      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      var logger = Logger.GetLogger("memory-ui");
      Logger.AttachRootListener(lifetime, new ConsoleLog(), LoggingLevel.WARN);

      // The IDE's backend and frontend, joined by a loopback protocol that carries the solution's models.
      var backendScheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "IDE backend");
      var backendWire = new SocketWire.Server(lifetime, backendScheduler, null, "IDE backend");
      var backendSolution = Bound(new Solution(), new Protocol("IDE backend", new Serializers(), new Identities(IdKind.Server), backendScheduler, backendWire, lifetime), lifetime);
      var frontendScheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "IDE frontend");
      var frontendWire = new SocketWire.Client(lifetime, frontendScheduler, new IPEndPoint(IPAddress.Loopback, backendWire.Port), "IDE frontend");
      var frontendSolution = Bound(new Solution(), new Protocol("IDE frontend", new Serializers(), new Identities(IdKind.Client), frontendScheduler, frontendWire, lifetime), lifetime);
      var frontendHost = frontendSolution.GetDotMemoryHost();
      var frontendProcess = frontendSolution.GetOrCreateExtension("JetBrains.Profilers", () => new ProcessControlFlowModel());
      frontendHost.ProfilingSession.Advise(lifetime, session => Console.WriteLine($"Frontend: profiling session, finished: {session?.IsFinished.Value}"));
      if (!WaitFor(() => frontendWire.Connected.Value, TimeSpan.FromSeconds(10))) throw new TimeoutException("The IDE frontend did not connect");

      var canStart = new StartGate();
      var shell = new ComponentContainer(lifetime)
        .Register(logger).Register(new RdDispatcher(lifetime)).Register(new SolutionModel(backendSolution)).Register(canStart)
        .Register(new FrontendFileDialogs(args.Length > 0 ? args[0] : null)).Register(new ShellLocks()).Register(new StartInfoPatcher())
        .Register(new LocalizationEnv()).Register(new HostInfo("dotMemory", "Rider", 0, false)).Register(new SettingsFactory())
        .Register(new SettingsStore()).Register(new JetBrains.Application.Threading.Threading()).Register(new ProductSettingsLocation())
        .Register(new InstalledProductsDiscoveryComponent(FileSystemPath.Parse(AppContext.BaseDirectory)));
      var catalog = new ComponentCatalog(new[] { typeof(DotMemoryComponent).Assembly },
        typeof(IDotCommonSharedZone), typeof(IRiderFeatureZone), typeof(IDotMemoryZone), typeof(IRiderProductEnvironmentZone));
      shell.Register(catalog.ComponentsMarkedWith(typeof(ShellComponentAttribute))).Compose();
      var solution = new HostSolution(lifetime, shell);
      solution.Register(catalog.ComponentsMarkedWith(typeof(SolutionComponentAttribute))).Compose();
      var process = solution.GetComponent<DotMemoryRiderExternalProcessComponent>();

      // The frontend opens the servers the UI process connects to and asks the backend to start it.
      var riderServer = new SocketWire.Server(lifetime, frontendScheduler, null, "frontend for the UI process");
      var renderServer = new SocketWire.Server(lifetime, frontendScheduler, null, "frontend render");
      frontendProcess.Start.Fire(new ExternalProcessFrontendPorts(riderServer.Port, renderServer.Port));
      WaitFor(() => process.AppState.Value != RemoteApplicationState.Initializing, TimeSpan.FromSeconds(20));
      Console.WriteLine($"UI process: {process.AppState.Value}");
      process.Model?.Profile.Advise(lifetime, path => Console.WriteLine($"Backend: configuration file {path} sent to the UI process"));

      var target = Process.GetCurrentProcess();
      var configuration = new ProfileConfiguration { Info = new MemoryInfo { CollectAllocations = Collect.Always } };
      var task = solution.GetComponent<DotMemoryProfilerEntryPoint>().RunProfiling(configuration, isAttach: true);
      Console.WriteLine($"Run memory profiling of {target.ProcessName} ({target.Id}): {task.Result.Value.Status}; can start another: {canStart.CanStartProfiling.Value}");
      WaitFor(() => frontendHost.ProfilingSession.Maybe.HasValue, TimeSpan.FromSeconds(5));
      ShowOptions(lifetime, shell);
      if (process.AppState.Value == RemoteApplicationState.Running)
      {
        frontendHost.ImportWorkspace.Fire(args.Length > 0 ? args[0] : "");
        Thread.Sleep(TimeSpan.FromSeconds(5));
      }
      return process.AppState.Value == RemoteApplicationState.Running ? 0 : 2;
    }

    // The frontend's options dialog: GPU rendering is turned on and cancelled, then turned on and confirmed.
    private static void ShowOptions(Lifetime lifetime, ComponentContainer shell)
    {
      var settings = shell.GetComponent<DotMemorySettings>();
      foreach (var ok in new[] { false, true })
      {
        var page = new DotMemoryRiderGeneralOptionsPage(lifetime, new OptionsPageContext { IsRider = true },
          new OptionsSettingsSmartContext(shell.GetComponent<SettingsStore>()), new IconHostBase(), shell.GetComponent<ICommonFileDialogs>(), settings,
          shell.GetComponent<DotMemoryRiderSnapshotsSettingsProvider>());
        page.Controls.Select(c => c.Control).OfType<BeCheckbox>().Single(c => c.Text == TextResources.Options_BackendGpuSwitch_Label).Property.Value = true;
        if (ok) page.OnOk();
        Console.WriteLine($"Options: GPU rendering turned on, {(ok ? "OK" : "cancel")}: setting is {settings.UseGpuRenderer.Value}");
      }
    }

    private static Solution Bound(Solution solution, IProtocol protocol, Lifetime lifetime)
    {
      solution.Identify(protocol.Identities, RdId.Root.Mix("solution"));
      solution.Bind(lifetime, protocol, "solution");
      return solution;
    }

    private static bool WaitFor(Func<bool> condition, TimeSpan timeout)
    {
      var stopwatch = Stopwatch.StartNew();
      while (!condition())
      {
        if (stopwatch.Elapsed > timeout) return false;
        Thread.Sleep(20);
      }
      return true;
    }

    private sealed class StartGate : IRdCanStartProfiling
    {
      public IViewableProperty<bool> CanStartProfiling { get; } = new ViewableProperty<bool>(true);
    }

    // The frontend's file dialog: answers with the given file, or cancels when none is given.
    private sealed class FrontendFileDialogs(string? answer) : ICommonFileDialogs
    {
      public FileSystemPath? BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath? initialDirectory = null)
      {
        Console.WriteLine($"Frontend: file dialog '{windowtitle}' ({string.Join(", ", filetypes[0].Extensions)}) answers {answer ?? "cancel"}");
        return answer == null ? null : FileSystemPath.Parse(answer);
      }
    }

    private sealed class ShellLocks : IShellLocks;

    private sealed class StartInfoPatcher : IProcessStartInfoPatcher
    {
      public void Patch(ProcessStartInfo startInfo) => Console.WriteLine($"Backend: starting {string.Join(" ", startInfo.ArgumentList)}");
    }

    private sealed class LocalizationEnv : ILocalizationEnvProvider
    {
      public IReadOnlyDictionary<string, string> GetEnvironmentVariables() => new Dictionary<string, string>();
    }

    private sealed class ProductSettingsLocation : IAnyProductSettingsLocation;

    private sealed class ConsoleLog : ILogEventListener
    {
      public void OnLogEvent(string text) => Console.WriteLine("Log: " + text.TrimEnd());

      public void Dispose()
      {
      }
    }
  }
}
