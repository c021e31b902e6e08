// dpa-backend monitoring: plays the IDE that renders the DPA backend's windows: it starts the backend with a render
// port, so the backend shows its monitoring tool window through part 022's host; starts a process (played by this host),
// activates its monitoring session, and saves two frames of the window a few seconds apart while this host works and
// its runtime reports garbage collections and the GC heap size counter, as PNG files.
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
    /// Starts the backend so that it renders its windows for the IDE, starts a process (this one) and activates its
    /// monitoring session, then saves the monitoring window's frames at the start and after <paramref name="interval"/>
    /// of work and of its runtime's events; answers the two frames' pixels, or null when the backend did not come up.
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

      // The IDE starts a .NET process (played by this host), tells its pid, and shows its session in the monitoring window.
      var started = ProcessStarting(lifetime, frontend, typeof(DpaBackendJob).Assembly.Location);
      started.ProcessListener.StartNotified.Fire(new ProcessStartedArgs(Environment.ProcessId, 0));
      var id = (long) started.MediatorSessionId;
      WaitUntil(() => frontend.Monitoring.Value.Sessions.TryGetValue(id, out var known) && known.Pid.Value != null, TimeSpan.FromSeconds(10));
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
      // This host works meanwhile: the CPU and memory it uses, and the garbage collections and counter its runtime
      // reports, reach the window's timeline at the timer's pace.
      var work = Task.Run(() =>
      {
        var kept = new System.Collections.Generic.List<byte[]>();
        for (var until = DateTime.UtcNow + interval; DateTime.UtcNow < until && kept.Count < 4096;) kept.Add(new byte[64 * 1024]);
        return kept.Count;
      });
      var runtime = Task.Run(() => RunRuntime(lifetime, started, interval));
      var second = Latest(interval);
      Console.WriteLine($"frames received: {received}, allocated meanwhile: {work.Result * 64 / 1024} MB, garbage collections reported: {runtime.Result}");
      Console.WriteLine($"GC marks' pixels: {GcMarkPixels(first.Pixels)} in the first frame, {GcMarkPixels(second.Pixels)} in the second");
      MemoryUiJob.SavePng(second.Pixels, second.Frame, init.FramebufferWidth, Path.Combine(folder, "monitoring-2.png"));
      return (first.Pixels, second.Pixels);
    }

    /// <summary>The green pixels (BGRA) of a frame: the window draws each garbage collection as a green line.</summary>
    public static int GcMarkPixels(byte[] pixels)
    {
      var count = 0;
      for (var i = 0; i + 3 < pixels.Length; i += 4)
        if (pixels[i + 1] > pixels[i] + 40 && pixels[i + 1] > pixels[i + 2] + 40) count++;
      return count;
    }

    /// <summary>
    /// Plays the started process's runtime during <paramref name="during"/>: it starts its session in the streaming file
    /// it was handed and reports there a garbage collection and the GC heap size every 300 ms; answers the collections.
    /// </summary>
    public static uint RunRuntime(Lifetime lifetime, ProcessResult result, TimeSpan during)
    {
      using var target = OpenStreamingFile(result);
      using var definition = Lifetime.Define(lifetime, "Runtime");
      var storage = DPA.Core.DataCollector.StreamingStorage.OpenReadWrite(definition.Lifetime, target);
      var start = DateTime.UtcNow;
      Host.Jobs.DpaCollector.WriteSections(definition.Lifetime, storage);
      var (runtime, counters) = Host.Jobs.DpaCollector.StartSession(definition.Lifetime, storage, start);
      var count = 1u;
      while (DateTime.UtcNow - start < during - TimeSpan.FromMilliseconds(600))
      {
        Thread.Sleep(300);
        var tick = (ulong) (DateTime.UtcNow - start).Ticks;
        DpaCollector.GcSample(runtime, counters, tick, ++count);
      }
      return count;
    }
  }
}
