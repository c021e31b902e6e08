// memory-ui: starts the memory profiler's UI process as the IDE's starter does, plays the IDE backend and frontend
// for it, saves the first frame of its first window as a PNG, clicks the window and asks it to profile.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Configuration;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Model;
using JetBrains.Util.Logging;
using SkiaSharp;

namespace Host.Jobs
{
  public sealed class MemoryUiJob : IHostJob
  {
    public string Name => "memory-ui";

    public string Usage => "<frame.png>   (needs an X display: DISPLAY, or Xvfb on the PATH)";

    public int Run(string[] args)
    {
      var png = args.FirstOrDefault() ?? "frame.png";
      using var lifetimeDefinition = new LifetimeDefinition();
      var lifetime = lifetimeDefinition.Lifetime;
      var logger = Logger.GetLogger("frontend");
      var (backend, backendPort) = Server(lifetime, "Backend");
      var (frontend, frontendPort) = Server(lifetime, "Frontend");
      var (render, renderPort) = Server(lifetime, "Render");

      var backendModel = new DotMemoryBackendModel();
      backendModel.BindProtocolModel(backend, nameof(DotMemoryBackendModel), lifetime, logger);
      var startup = new ExternalProcessStartupWindowsModel();
      startup.BindProtocolModel(backend, nameof(ExternalProcessStartupWindowsModel), lifetime, logger);
      var windows = new BlockingCollection<StartupWindows[]>();
      startup.Widows.Advise(lifetime, windows.Add);
      new WindowManagementModel().BindProtocolModel(frontend, nameof(WindowManagementModel), lifetime, logger);

      var startInfo = new ProcessStartInfo("dotnet") { UseShellExecute = false };
      startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "JetBrains.Profilers.dll"));
      startInfo.ArgumentList.Add($"--backend-port={backendPort}");
      startInfo.ArgumentList.Add($"--frontend-port={frontendPort}");
      startInfo.ArgumentList.Add($"--render-port={renderPort}");
      using var display = StartDisplay(startInfo);
      using var process = Process.Start(startInfo)!;
      Console.WriteLine($"started the UI process {process.Id} with ports {backendPort}, {frontendPort}, {renderPort}");
      try
      {
        var announced = Take(windows, _ => true, 60);
        Console.WriteLine($"startup windows: {announced.Length} ({string.Join(", ", announced.Select(w => w.InputProtocolLink))})");
        var window = announced[0];
        var input = new ExternalAppInputModel();
        input.BindProtocolModel(frontend, window.InputProtocolLink, lifetime, logger);
        var server = new ExternalAppServerModel();
        server.BindProtocolModel(render, window.ServerProtocolLink, lifetime, logger);
        var messages = new BlockingCollection<BaseServerMessage>();
        server.ServerMessage.Advise(lifetime, messages.Add);
        var resolution = new Resolution(400, 300, 400, 300, 1.0);
        input.ClientMessage.Fire(new WindowShown(resolution));
        input.ClientMessage.Fire(new ResizeWindowMessage(resolution));

        var init = (InitFramebufferMessage)Take(messages, m => m is InitFramebufferMessage, 30);
        Console.WriteLine($"InitFramebuffer {init.FramebufferWidth}x{init.FramebufferHeight}: {string.Join(", ", init.FrameNames)}");
        var frames = 0;
        NewFrameMessage NextFrame()
        {
          var frame = (NewFrameMessage)Take(messages, m => m is NewFrameMessage, 30);
          var pixels = File.ReadAllBytes("/dev/shm" + init.FrameNames[frames++ % init.FrameNames.Count]);
          server.FrameReceivedSignal.Fire(Unit.Instance);
          Console.WriteLine($"NewFrame {frame.RenderWidth}x{frame.RenderHeight} of window {frame.WindowId}");
          if (frames == 1) SavePng(pixels, frame, init.FramebufferWidth, png);
          return frame;
        }
        NextFrame();
        Console.WriteLine($"saved {Path.GetFullPath(png)}");

        var none = new List<InputModifiers>();
        input.InputMessage.Fire(new PointerPressedEventMessage(MouseButton.Left, 200, 10, none));
        input.InputMessage.Fire(new PointerReleasedEventMessage(MouseButton.Left, 200, 10, none));
        input.InputMessage.Fire(new KeyEventMessage(34 /* Avalonia's Key.Down */, true, none));
        NextFrame();
        Console.WriteLine("clicked Refresh and pressed Down: the window drew anew");

        var configuration = Path.Combine(Path.GetTempPath(), $"memory-ui-{Guid.NewGuid():N}.xml");
        var document = new XmlDocument();
        new ProfileConfiguration().WriteToXml((XmlElement)document.AppendChild(document.CreateElement("Configuration"))!);
        document.Save(configuration);
        backendModel.Profile.Fire(configuration);
        Console.WriteLine($"asked to profile {configuration}");
        System.Threading.Thread.Sleep(1000);
        if (process.HasExited) return 1;
        lifetimeDefinition.Terminate();
        Console.WriteLine(process.WaitForExit(10000) ? $"the IDE went away: the UI process ended ({process.ExitCode})" : "the UI process did not end");
        return 0;
      }
      finally
      {
        if (!process.HasExited) process.Kill(true);
      }
    }

    private static (IProtocol, int) Server(Lifetime lifetime, string name)
    {
      var scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, name);
      var wire = new SocketWire.Server(lifetime, scheduler, null, name);
      return (new Protocol(name, new Serializers(), new Identities(IdKind.Server), scheduler, wire, lifetime), wire.Port);
    }

    private static T Take<T>(BlockingCollection<T> items, Func<T, bool> match, int seconds)
    {
      var until = DateTime.UtcNow.AddSeconds(seconds);
      while (DateTime.UtcNow < until)
        if (items.TryTake(out var item, 100) && match(item)) return item;
      throw new TimeoutException($"nothing came in {seconds} s");
    }

    /// <summary>Starts Xvfb for the process when no display is set.</summary>
    private static IDisposable StartDisplay(ProcessStartInfo startInfo)
    {
      if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"))) return null;
      var display = $":{new Random().Next(100, 900)}";
      var xvfb = Process.Start(new ProcessStartInfo("Xvfb", $"{display} -screen 0 1024x768x24 -nolisten tcp") { UseShellExecute = false })!;
      System.Threading.Thread.Sleep(1000);
      startInfo.Environment["DISPLAY"] = display;
      return new XvfbProcess(xvfb);
    }

    private sealed class XvfbProcess(Process process) : IDisposable
    {
      public void Dispose() => process.Kill();
    }

    private static void SavePng(byte[] pixels, NewFrameMessage frame, int framebufferWidth, string path)
    {
      using var bitmap = new SKBitmap(new SKImageInfo(frame.RenderWidth, frame.RenderHeight, SKColorType.Bgra8888, SKAlphaType.Premul));
      for (var row = 0; row < frame.RenderHeight; row++)
        Marshal.Copy(pixels, row * frame.RenderWidth * 4, bitmap.GetPixels() + row * bitmap.RowBytes, frame.RenderWidth * 4);
      using var file = File.Create(path);
      bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
    }
  }
}
