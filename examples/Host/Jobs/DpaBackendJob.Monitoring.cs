// dpa-backend monitoring: plays the IDE that renders the DPA backend's windows: it starts the backend with a render
// port, so the backend shows its monitoring tool window through part 022's host; attaches to this host, activates its
// monitoring session, and saves two frames of the window a few seconds apart while this host works, as PNG files.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Host.Jobs
{
  public partial class DpaBackendJob
  {
    private static int RunMonitoring(string[] args)
    {
      var folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "dpa-monitoring-job"));
      Directory.CreateDirectory(folder);
      using var display = MemoryUiJob.StartDisplay();
      using var definition = new LifetimeDefinition();
      var frames = WatchMonitoring(definition.Lifetime, folder, TimeSpan.FromSeconds(3));
      if (frames == null) return 3;
      Console.WriteLine($"frames {(frames.Value.First.SequenceEqual(frames.Value.Second) ? "are the same" : "differ")}: " +
                        $"{Path.Combine(folder, "monitoring-1.png")}, {Path.Combine(folder, "monitoring-2.png")}");
      return 0;
    }

    /// <summary>
    /// Starts the backend so that it renders its windows for the IDE, attaches to this process and activates its
    /// monitoring session, then saves the monitoring window's frames at the start and after <paramref name="interval"/>
    /// of work; answers the two frames' pixels, or null when the backend did not come up.
    /// </summary>
    public static (byte[] First, byte[] Second)? WatchMonitoring(Lifetime lifetime, string folder, TimeSpan interval)
    {
      var logger = Logger.GetLogger("dpa-backend monitoring");
      var (render, renderPort) = MemoryUiJob.Server(lifetime, "Render");
      var (frontend, backend) = Start(lifetime, FileSystemPath.Parse(folder), renderPort: renderPort);
      Console.WriteLine($"backend process: {backend.AppState.Value}");
      if (!WaitUntil(() => frontend.DpaReady.Value && frontend.MonitoringReady.Value, TimeSpan.FromSeconds(60))) return null;

      // The IDE frontend's window management and the backend's startup windows, as the renderer's host binds them.
      new WindowManagementModel().BindProtocolModel(frontend.Proto, nameof(WindowManagementModel), lifetime, logger);
      var windows = new BlockingCollection<StartupWindows[]>();
      var startup = new ExternalProcessStartupWindowsModel();
      startup.BindProtocolModel(((RdExtBase) (object) backend.DpaRoot).Proto, nameof(ExternalProcessStartupWindowsModel), lifetime, logger);
      startup.Widows.Advise(lifetime, windows.Add);
      var window = MemoryUiJob.Take(windows, _ => true, 60)[0];
      var input = new ExternalAppInputModel();
      input.BindProtocolModel(frontend.Proto, window.InputProtocolLink, lifetime, logger);
      var server = new ExternalAppServerModel();
      server.BindProtocolModel(render, window.ServerProtocolLink, lifetime, logger);
      var messages = new BlockingCollection<BaseServerMessage>();
      server.ServerMessage.Advise(lifetime, messages.Add);
      var resolution = new Resolution(480, 240, 480, 240, 1.0);
      input.ClientMessage.Fire(new WindowShown(resolution));
      input.ClientMessage.Fire(new ResizeWindowMessage(resolution));
      var init = (InitFramebufferMessage) MemoryUiJob.Take(messages, m => m is InitFramebufferMessage, 30);
      Console.WriteLine($"monitoring window {window.Id}: frames {init.FramebufferWidth}x{init.FramebufferHeight}");

      // The IDE attaches to a running process (this host) and shows its session in the monitoring window.
      var attached = ProcessAttach(lifetime, frontend, Environment.ProcessId, Environment.ProcessPath);
      var id = (long) attached.MediatorSessionId;
      WaitUntil(() => frontend.Monitoring.Value.Sessions.ContainsKey(id), TimeSpan.FromSeconds(10));
      frontend.Monitoring.Value.ActivateSession.Fire(id);
      var session = frontend.Monitoring.Value.Sessions[id];
      Console.WriteLine($"monitoring session {id}: pid {session.Pid.Value}, under debug {session.UnderDebug}, snapshot {session.SnapshotPath.Value}");

      var received = 0;
      (NewFrameMessage Frame, byte[] Pixels) Latest(TimeSpan during)
      {
        (NewFrameMessage, byte[]) latest = default;
        var until = DateTime.UtcNow + during;
        do
        {
          var frame = (NewFrameMessage) MemoryUiJob.Take(messages, m => m is NewFrameMessage, 30);
          latest = (frame, File.ReadAllBytes("/dev/shm" + init.FrameNames[received++ % init.FrameNames.Count]));
          server.FrameReceivedSignal.Fire(Unit.Instance);
        } while (DateTime.UtcNow < until);
        return latest;
      }
      var first = Latest(TimeSpan.FromSeconds(1));
      MemoryUiJob.SavePng(first.Pixels, first.Frame, init.FramebufferWidth, Path.Combine(folder, "monitoring-1.png"));
      // This host works meanwhile: the CPU and memory it uses reach the window's timeline at the timer's pace.
      var work = Task.Run(() =>
      {
        var kept = new System.Collections.Generic.List<byte[]>();
        for (var until = DateTime.UtcNow + interval; DateTime.UtcNow < until && kept.Count < 4096;) kept.Add(new byte[64 * 1024]);
        return kept.Count;
      });
      var second = Latest(interval);
      Console.WriteLine($"frames received: {received}, allocated meanwhile: {work.Result * 64 / 1024} MB");
      MemoryUiJob.SavePng(second.Pixels, second.Frame, init.FramebufferWidth, Path.Combine(folder, "monitoring-2.png"));
      return (first.Pixels, second.Pixels);
    }
  }
}
