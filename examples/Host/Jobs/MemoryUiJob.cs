// memory-ui: plays the IDE for the memory profiler: its backend (016's components, created through the component host) and
// its frontend (the solution's models over a loopback protocol, and the servers the UI process connects to). The frontend
// asks for the UI process, which 016 starts; the frontend saves the first frame of its first window as a PNG and clicks
// it; the open command of its second window asks, through 016, for the frontend's file dialog, and the UI process opens the
// file given; the backend is asked to run memory profiling, and 016 sends the process the configuration file; the options
// dialog is cancelled, then confirmed.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Environment.Components;
using JetBrains.Application.I18n;
using JetBrains.Application.Install.Installable;
using JetBrains.Application.Processes;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Application.UI.Options;
using JetBrains.Application;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.Shell;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.DotMemory.Ide.Rider.Options;
using JetBrains.DotMemory.Ide.Rider.SolutionComponents;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Windows.Info;
using JetBrains.ProjectModel;
using JetBrains.Rd.Impl;
using JetBrains.Rd;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Product;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Rider.Model;
using JetBrains.Util.Logging;
using JetBrains.Util;
using JetBrains.dotMemory.Resources;
using JetBrains.dotMemory.Shell;
using SkiaSharp;

namespace Host.Jobs
{
  public class MemoryUiJob : IHostJob
  {
    public string Name => "memory-ui";

    public string Usage => "[<frame.png> [<file the frontend's file dialog answers>]]   (needs an X display: DISPLAY, or Xvfb on the PATH)";

    public int Run(string[] args)
    {
      var png = args.FirstOrDefault() ?? "frame.png";
      var answer = args.Length > 1 ? Path.GetFullPath(args[1]) : null;
      using var display = StartDisplay();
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
        .Register(new FrontendFileDialogs(answer)).Register(new StartInfoPatcher())
        .Register(new LocalizationEnv()).Register(new HostInfo("dotMemory", "Rider", 0, false)).Register(new SettingsFactory())
        .Register(new SettingsStore()).Register(new JetBrains.Application.Threading.Threading()).Register(new ProductSettingsLocation())
        .Register(new InstalledProductsDiscoveryComponent(FileSystemPath.Parse(AppContext.BaseDirectory)));
      var catalog = new ComponentCatalog(new[] { typeof(DotMemoryComponent).Assembly },
        typeof(IDotCommonSharedZone), typeof(IRiderFeatureZone), typeof(IDotMemoryZone), typeof(IRiderProductEnvironmentZone));
      shell.Register(catalog.ComponentsMarkedWith(typeof(ShellComponentAttribute))).Compose();
      var solution = new HostSolution(lifetime, shell);
      solution.Register(catalog.ComponentsMarkedWith(typeof(SolutionComponentAttribute))).Compose();
      var process = solution.GetComponent<DotMemoryRiderExternalProcessComponent>();

      // The frontend opens the servers the UI process connects to; its startup windows come over the backend protocol
      // that 016's model is bound to, so the frontend follows them from the moment the model exists.
      var (frontend, frontendPort) = Server(lifetime, "Frontend");
      var (render, renderPort) = Server(lifetime, "Render");
      new WindowManagementModel().BindProtocolModel(frontend, nameof(WindowManagementModel), lifetime, logger);
      var windows = new BlockingCollection<StartupWindows[]>();
      var opened = new BlockingCollection<string>();
      process.ProcessLifetime.Subscribe(lifetime, processLifetime =>
      {
        if (!processLifetime.IsAlive) return;
        var startup = new ExternalProcessStartupWindowsModel();
        startup.BindProtocolModel(process.Model.Proto, nameof(ExternalProcessStartupWindowsModel), processLifetime, logger);
        startup.Widows.Advise(processLifetime, windows.Add);
        process.Model.Profile.Advise(processLifetime, path => Console.WriteLine($"Backend: configuration file {path} sent to the UI process"));
        process.Model.SelectedWorkspacePath.Advise(processLifetime, path =>
        {
          if (path == null) return;
          Console.WriteLine($"Backend: the UI process opened workspace {path}");
          opened.Add(path);
        });
      });
      frontendProcess.Start.Fire(new ExternalProcessFrontendPorts(frontendPort, renderPort));
      WaitFor(() => process.AppState.Value != RemoteApplicationState.Initializing, TimeSpan.FromSeconds(60));
      Console.WriteLine($"UI process: {process.AppState.Value}");
      if (process.AppState.Value == RemoteApplicationState.Running)
      {
        ShowFramesAndClick(lifetime, logger, windows, frontend, render, png);
        // The file given answers the dialog that the open command asked for, and the UI process opens it.
        if (answer != null) Take(opened, path => path == answer, 30);
      }

      var target = Process.GetCurrentProcess();
      var configuration = new ProfileConfiguration { Info = new MemoryInfo { CollectAllocations = Collect.Always } };
      var task = solution.GetComponent<DotMemoryProfilerEntryPoint>().RunProfiling(configuration, isAttach: true);
      Console.WriteLine($"Run memory profiling of {target.ProcessName} ({target.Id}): {task.Result.Value.Status}; can start another: {canStart.CanStartProfiling.Value}");
      WaitFor(() => frontendHost.ProfilingSession.Maybe.HasValue, TimeSpan.FromSeconds(5));
      ShowOptions(lifetime, shell);
      if (process.AppState.Value == RemoteApplicationState.Running) Thread.Sleep(TimeSpan.FromSeconds(2));
      return process.AppState.Value == RemoteApplicationState.Running ? 0 : 2;
    }

    // The frontend shows the startup windows: it saves the first frame of the first, then clicks it and presses a key; it
    // clicks the open command of the second, whose file dialog 016 asks the frontend to show.
    private static void ShowFramesAndClick(Lifetime lifetime, ILogger logger, BlockingCollection<StartupWindows[]> windows,
      IProtocol frontend, IProtocol render, string png)
    {
      var announced = Take(windows, _ => true, 60);
      Console.WriteLine($"startup windows: {announced.Length} ({string.Join(", ", announced.Select(w => w.InputProtocolLink))})");
      var none = new List<InputModifiers>();
      var (processes, processesDrawn) = Show(lifetime, logger, announced[0], frontend, render, png);
      Console.WriteLine($"saved {Path.GetFullPath(png)}");
      processes.InputMessage.Fire(new PointerPressedEventMessage(MouseButton.Left, 200, 10, none));
      processes.InputMessage.Fire(new PointerReleasedEventMessage(MouseButton.Left, 200, 10, none));
      processes.InputMessage.Fire(new KeyEventMessage(34 /* Avalonia's Key.Down */, true, none));
      processesDrawn();
      Console.WriteLine("clicked Refresh and pressed Down: the window drew anew");

      var (workspaces, workspacesDrawn) = Show(lifetime, logger, announced[1], frontend, render, null);
      workspaces.InputMessage.Fire(new PointerPressedEventMessage(MouseButton.Left, 200, 10, none));
      workspaces.InputMessage.Fire(new PointerReleasedEventMessage(MouseButton.Left, 200, 10, none));
      workspacesDrawn();
      Console.WriteLine("clicked Open Workspace... in Recent Workspaces");
    }

    // Shows a startup window at 400x300 and takes its first frame (saved as PNG when a path is given); the action
    // returned waits for its next frame.
    private static (ExternalAppInputModel, Action) Show(Lifetime lifetime, ILogger logger, StartupWindows window,
      IProtocol frontend, IProtocol render, string? png)
    {
      var input = new ExternalAppInputModel();
      input.BindProtocolModel(frontend, window.InputProtocolLink, lifetime, logger);
      var server = new ExternalAppServerModel();
      server.BindProtocolModel(render, window.ServerProtocolLink, lifetime, logger);
      var messages = new BlockingCollection<BaseServerMessage>();
      server.ServerMessage.Advise(lifetime, messages.Add);
      var resolution = new Resolution(400, 300, 400, 300, 1.0);
      input.ClientMessage.Fire(new WindowShown(resolution));
      input.ClientMessage.Fire(new ResizeWindowMessage(resolution));

      // Tool windows share one frame buffer, announced to the first window shown; the first frame read from it is saved.
      var init = png == null ? null : (InitFramebufferMessage)Take(messages, m => m is InitFramebufferMessage, 30);
      if (init != null) Console.WriteLine($"InitFramebuffer {init.FramebufferWidth}x{init.FramebufferHeight}: {string.Join(", ", init.FrameNames)}");
      var frames = 0;
      void NextFrame()
      {
        var frame = (NewFrameMessage)Take(messages, m => m is NewFrameMessage, 30);
        if (frames++ == 0 && init != null) SavePng(File.ReadAllBytes("/dev/shm" + init.FrameNames[0]), frame, init.FramebufferWidth, png!);
        server.FrameReceivedSignal.Fire(Unit.Instance);
        Console.WriteLine($"NewFrame {frame.RenderWidth}x{frame.RenderHeight} of window {frame.WindowId}");
      }
      NextFrame();
      return (input, NextFrame);
    }

    internal static (IProtocol, int) Server(Lifetime lifetime, string name)
    {
      var scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, name);
      var wire = new SocketWire.Server(lifetime, scheduler, null, name);
      return (new Protocol(name, new Serializers(), new Identities(IdKind.Server), scheduler, wire, lifetime), wire.Port);
    }

    internal static T Take<T>(BlockingCollection<T> items, Func<T, bool> match, int seconds)
    {
      var until = DateTime.UtcNow.AddSeconds(seconds);
      while (DateTime.UtcNow < until)
        if (items.TryTake(out var item, 100) && match(item)) return item;
      throw new TimeoutException($"nothing came in {seconds} s");
    }

    /// <summary>Starts Xvfb when no display is set; the UI process that 016 starts inherits it.</summary>
    public static IDisposable? StartDisplay()
    {
      if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"))) return null;
      var display = $":{new Random().Next(100, 900)}";
      var xvfb = Process.Start(new ProcessStartInfo("Xvfb", $"{display} -screen 0 1024x768x24 -nolisten tcp") { UseShellExecute = false })!;
      Thread.Sleep(1000);
      Environment.SetEnvironmentVariable("DISPLAY", display);
      return new XvfbProcess(xvfb);
    }

    private sealed class XvfbProcess(Process process) : IDisposable
    {
      public void Dispose() => process.Kill();
    }

    internal static void SavePng(byte[] pixels, NewFrameMessage frame, int framebufferWidth, string path)
    {
      using var bitmap = new SKBitmap(new SKImageInfo(frame.RenderWidth, frame.RenderHeight, SKColorType.Bgra8888, SKAlphaType.Premul));
      for (var row = 0; row < frame.RenderHeight; row++)
        Marshal.Copy(pixels, row * frame.RenderWidth * 4, bitmap.GetPixels() + row * bitmap.RowBytes, frame.RenderWidth * 4);
      using var file = File.Create(path);
      bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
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

    private sealed class StartInfoPatcher : IProcessStartInfoPatcher
    {
      public ProcessStartInfoPatchResult Patch(JetProcessStartInfo startInfo, JetProcessRuntimeRequest request)
      {
        Console.WriteLine($"Backend: starting {startInfo.Arguments}");
        return ProcessStartInfoPatchResult.Success(startInfo);
      }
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
