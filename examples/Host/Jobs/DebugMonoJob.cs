// Plays the IDE and debugger worker for the Mono soft debugger engine: starts a program under mono's debugger agent and opens a session on it.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Autofac;
using System.Linq;
using Debugger.Common.PathResolution;
using Host.Debugger;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Soft;
using Mono.Debugging.Soft.Utils;

namespace Host.Jobs
{
  public class DebugMonoJob : IHostJob
  {
    public string Name => "debug-mono";

    public string Usage => " [<program.cs|program.exe> [<file>:<line>]]: runs the program under mono's debugger agent, reports the session's start, VM version, active thread, loaded assemblies, the types the runtime reports for the breakpoint's file as they load, and exit";

    public int Run(string[] args)
    {
      var program = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Debugger/MonoSample/Sample.cs"));
      var at = args.Length > 1 ? args[1] : Path.ChangeExtension(program, ".cs") + ":23";
      var breakpoint = new LineBreakpoint(Lifetime.Eternal, new HostUserDebugPath(at.Substring(0, at.LastIndexOf(':'))), int.Parse(at.Substring(at.LastIndexOf(':') + 1)), 0, true, false);
      if (program.EndsWith(".cs")) program = BuildWithMcs(program);

      var port = FreePort();
      using var mono = Process.Start(new ProcessStartInfo("mono",
        $"--debug --debugger-agent=transport=dt_socket,server=y,address=127.0.0.1:{port} \"{program}\"") { RedirectStandardOutput = true });

      var assemblies = DebuggerContainer.FindAssemblies();
      using var container = DebuggerContainer.Build(assemblies);
      using var lifetime = new LifetimeDefinition();
      using var scope = DebuggerContainer.BeginSession(container, assemblies, SoftDebuggerType.Instance,
        builder => builder.RegisterInstance(new SoftDebuggerSession(lifetime.Lifetime, Logger.GetLogger(typeof(SoftDebuggerSession)), new DebuggerSessionOptions())));
      var session = scope.Resolve<SoftDebuggerSession>();
      session.ThreadsManager = scope.Resolve<Mono.Debugging.Backend.Threads.IThreadsManager<ThreadMirror>>();
      session.TargetEvent += (_, e) => Console.WriteLine($"Session reports {e.Type}" + (e is TargetExitedEventArgs exited ? $", exit code {exited.ExitCode}" : ""));

      ConnectWhenListening(session, new IPEndPoint(IPAddress.Loopback, port));
      var vm = session.VirtualMachine;
      vm.EnableEvents(EventType.AssemblyLoad);
      while (!session.HasExited)
      {
        foreach (var e in vm.GetNextEventSet().Events)
          switch (e)
          {
            case VMStartEvent start:
              Console.WriteLine($"Session started: {vm.Version.VMVersion}, protocol {vm.Version.MajorVersion}.{vm.Version.MinorVersion}");
              session.ThreadsManager.SetActiveThread(start.Thread);
              Console.WriteLine($"Active thread: {session.ActiveThread.Id}, state {session.ActiveThread.GetState()}");
              foreach (var assembly in vm.RootDomain.GetAssemblies())
                Console.WriteLine("Loaded assembly: " + assembly.Location);
              // The breakpoint's file is reported as its types load, for the breakpoint to be bound.
              session.TypeLoadManager.UpdateTypeLoadFilter(breakpoint);
              break;
            case TypeLoadEvent typeLoad:
              var types = VirtualMachineUtil.ForceGetTypesForSourceFile(vm, breakpoint.FileName.ShortName).Select(type => type.FullName);
              Console.WriteLine($"Type loaded: {typeLoad.Type.FullName}; types in {breakpoint.FileName.ShortName}: {string.Join(", ", types)}");
              break;
            case AssemblyLoadEvent load:
              Console.WriteLine("Loaded assembly: " + load.Assembly.Location);
              break;
            case VMDeathEvent death:
              session.OnTargetEvent(new TargetExitedEventArgs(death.ExitCode));
              break;
          }
        if (!session.HasExited) session.Resume();
      }
      Console.Write("Program output: " + mono.StandardOutput.ReadToEnd());
      mono.WaitForExit();
      return 0;
    }

    public static string BuildWithMcs(string source)
    {
      var exe = Path.Combine(Path.GetTempPath(), "debug-mono-" + Guid.NewGuid().ToString("N"), Path.GetFileNameWithoutExtension(source) + ".exe");
      Directory.CreateDirectory(Path.GetDirectoryName(exe));
      using var mcs = Process.Start("mcs", $"-debug -out:\"{exe}\" \"{source}\"");
      mcs.WaitForExit();
      if (mcs.ExitCode != 0) throw new InvalidOperationException("mcs failed on " + source);
      return exe;
    }

    public static int FreePort()
    {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      var port = ((IPEndPoint) listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    /// <summary>The agent opens its port a moment after mono starts: retried for up to ten seconds.</summary>
    public static void ConnectWhenListening(SoftDebuggerSession session, IPEndPoint endPoint)
    {
      for (var attempt = 0; ; attempt++)
        try
        {
          session.Connect(endPoint);
          return;
        }
        catch (SocketException) when (attempt < 100)
        {
          Thread.Sleep(100);
        }
    }
  }
}
