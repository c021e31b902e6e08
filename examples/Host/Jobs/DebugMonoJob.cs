// Plays the IDE and debugger worker for the Mono soft debugger engine: starts a program under mono's debugger agent and opens a session on it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Autofac;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Host.Debugger;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Soft;
using Mono.Debugging.Soft.Breakpoints;
using Mono.Debugging.Soft.Utils;

namespace Host.Jobs
{
  public class DebugMonoJob : IHostJob
  {
    public string Name => "debug-mono";

    public string Usage => " [<program.cs|program.exe> [<file>:<line>[,<file>:<line>...]] [--step <into|over>[,...]] [--set-next <IL offset>] [-- <program args>]]: runs the program under mono's debugger agent, reports the session's start, VM version, active thread, loaded assemblies, the program's symbols (its portable PDB's documents), the types the runtime reports for the breakpoints' file as they load, each breakpoint bound or not, the stopped thread's frames with their arguments and locals at each hit, the next statement moved at the first hit, the lines that steps after the first hit reach, an unhandled exception's type and message, and exit";

    public int Run(string[] args)
    {
      var dashes = Array.IndexOf(args, "--");
      var programArgs = dashes < 0 ? "" : string.Join(" ", args.Skip(dashes + 1));
      if (dashes >= 0) args = args.Take(dashes).ToArray();
      var setNext = Array.IndexOf(args, "--set-next");
      var nextStatement = setNext < 0 ? (int?) null : int.Parse(args[setNext + 1]);
      if (setNext >= 0) args = args.Take(setNext).Concat(args.Skip(setNext + 2)).ToArray();
      var step = Array.IndexOf(args, "--step");
      var steps = new Queue<string>(step < 0 ? Array.Empty<string>() : args[step + 1].Split(','));
      if (step >= 0) args = args.Take(step).ToArray();
      var program = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Debugger/MonoSample/Sample.cs"));
      var source = Path.ChangeExtension(program, ".cs");
      var at = args.Length > 1 ? args[1] : source + ":14," + source + ":16";
      var breakpoints = at.Split(',').Select(point => new LineBreakpoint(Lifetime.Eternal,
        new HostUserDebugPath(Path.GetFullPath(point.Substring(0, point.LastIndexOf(':')))), int.Parse(point.Substring(point.LastIndexOf(':') + 1)), 0, true, false)).ToArray();
      var breakpoint = breakpoints[0];
      if (program.EndsWith(".cs")) program = BuildWithRoslyn(program);

      var port = FreePort();
      using var mono = Process.Start(new ProcessStartInfo("mono",
        $"--debug --debugger-agent=transport=dt_socket,server=y,address=127.0.0.1:{port} \"{program}\" {programArgs}") { RedirectStandardOutput = true });

      var assemblies = DebuggerContainer.FindAssemblies();
      using var container = DebuggerContainer.Build(assemblies);
      using var lifetime = new LifetimeDefinition();
      using var scope = DebuggerContainer.BeginSession(container, assemblies, SoftDebuggerType.Instance,
        builder => builder.RegisterInstance(new SoftDebuggerSession(lifetime.Lifetime, Logger.GetLogger(typeof(SoftDebuggerSession)),
          new DebuggerSessionOptions { EvaluationOptions = new EvaluationOptions { PublicMembers = true, NonPublicMembers = true, TryInterpret = true } })).AsSelf().AsImplementedInterfaces());
      var session = scope.Resolve<SoftDebuggerSession>();
      session.ThreadsManager = scope.Resolve<Mono.Debugging.Backend.Threads.IThreadsManager<ThreadMirror>>();
      session.SymbolReaderFactory = scope.Resolve<IManagedSymbolReaderFactory>();
      session.TargetEvent += (_, e) => Console.WriteLine($"Session reports {e.Type}" + (e is TargetExitedEventArgs exited ? $", exit code {exited.ExitCode}" : ""));
      var infos = breakpoints.Select(point => new BreakEventInfo<ModuleMirror>(session, point)).ToArray();

      ConnectWhenListening(session, new IPEndPoint(IPAddress.Loopback, port));
      var vm = session.VirtualMachine;
      vm.EnableEvents(EventType.AssemblyLoad);
      // The runtime reports the exceptions that nothing catches.
      vm.CreateExceptionRequest(null, false, true).Enable();
      while (!session.HasExited)
      {
        var stepping = false;
        var set = vm.GetNextEventSet(lifetime: lifetime.Lifetime);
        foreach (var e in set.Events)
          switch (e)
          {
            case VMStartEvent start:
              Console.WriteLine($"Session started: {vm.Version.VMVersion}, protocol {vm.Version.MajorVersion}.{vm.Version.MinorVersion}");
              session.ThreadsManager.SetActiveThread(start.Thread);
              Console.WriteLine($"Active thread: {session.ActiveThread.Id}, state {session.ActiveThread.GetState()}");
              foreach (var assembly in vm.RootDomain.GetAssemblies())
                Console.WriteLine("Loaded assembly: " + assembly.Location);
              // The breakpoints' files are reported as their types load, for the breakpoints to be bound; types loaded before are bound now.
              foreach (var point in breakpoints)
                session.TypeLoadManager.UpdateTypeLoadFilter(point);
              Bind(session, infos, session.TypeLoadManager.AlreadyLoadedTypes);
              break;
            case TypeLoadEvent typeLoad:
              var types = VirtualMachineUtil.ForceGetTypesForSourceFile(vm, breakpoint.FileName.ShortName).Select(type => type.FullName);
              Console.WriteLine($"Type loaded: {typeLoad.Type.FullName}; types in {breakpoint.FileName.ShortName}: {string.Join(", ", types)}");
              Bind(session, infos, new[] { typeLoad.Type });
              break;
            case AssemblyLoadEvent load:
              Console.WriteLine("Loaded assembly: " + load.Assembly.Location);
              if (load.Assembly.Location == program)
              {
                // The session's symbol reader reads the program's PDB, as the module's symbols do when it loads.
                var symbols = session.SymbolReaderFactory.CreateManagedSymbolReaderForAssembly(lifetime.Lifetime, JetBrains.Util.FileSystemPath.Parse(program),
                  DebugSymbolsKind.Local, new SymbolModuleInfo(load.Assembly.ManifestModule.ModuleVersionId));
                Console.WriteLine($"Symbols of {Path.GetFileName(program)}: " + (symbols.IsSuccess
                  ? $"{symbols.GetValue().Reader.SymbolsType}, documents: {string.Join(", ", symbols.GetValue().Reader.GetDocuments().Select(document => document.Url.OriginUrl))}"
                  : symbols.GetFailure().ToString()));
              }
              break;
            case BreakpointEvent hit:
              var hitInfo = infos.First(info => info.BindingBreakEvents.Any(binding => Equals(binding.DebuggerBreakEvent, new DebuggerBreakEvent<EventRequest>(hit.Request))));
              session.OnTargetEvent(new TargetEventArgs(TargetEventType.TargetHitBreakpoint) { BreakEvent = hitInfo.BreakEvent });
              Console.WriteLine($"Breakpoint hit: {((LineBreakpoint) hitInfo.BreakEvent).FileName.ShortName}:{((LineBreakpoint) hitInfo.BreakEvent).Line}, thread {hit.Thread.Id}");
              session.ThreadsManager.SetActiveThread(hit.Thread);
              Console.WriteLine("Threads: " + string.Join(", ", session.GetThreads().Select(thread => $"{thread.Id}" + (thread == session.ActiveThread ? " (active)" : ""))));
              PrintFrames(session, hit.Thread);
              if (nextStatement is int offset)
              {
                nextStatement = null;
                Console.WriteLine($"Next statement set at IL offset {session.SetNextStatement(offset, false)}, line {hit.Thread.GetFramesDirectly()[0].LineNumber}");
              }
              stepping = Step(session, hit.Thread, steps);
              break;
            case StepEvent stepped:
              stepped.Request.Disable();
              var top = stepped.Thread.GetFramesDirectly()[0];
              Console.WriteLine($"Stepped to {top.Method.DeclaringType.FullName}.{top.Method.Name} at {Path.GetFileName(top.FileName)}:{top.LineNumber}");
              stepping = Step(session, stepped.Thread, steps);
              break;
            case ExceptionEvent thrown:
              session.OnTargetEvent(new TargetEventArgs(TargetEventType.UnhandledException));
              Console.WriteLine($"Unhandled exception: {thrown.Exception.Type.FullName}: {(thrown.Exception.GetValue(FindField(thrown.Exception.Type, "_message")) as StringMirror)?.Value}");
              PrintFrames(session, thrown.Thread);
              break;
            case VMDeathEvent death:
              session.OnTargetEvent(new TargetExitedEventArgs(death.ExitCode));
              break;
            case VMDisconnectEvent:
              // The runtime went away without its death event (after an unhandled exception): the process tells its exit code.
              mono.WaitForExit();
              session.OnTargetEvent(new TargetExitedEventArgs(mono.ExitCode));
              break;
          }
        if (!session.HasExited && !stepping) session.Resume();
      }
      Console.Write("Program output: " + mono.StandardOutput.ReadToEnd());
      mono.WaitForExit();
      return 0;
    }

    /// <summary>
    /// Binds each line breakpoint into the loaded types with code of its file: a request at the runtime's location of its line in each
    /// method that has one. A breakpoint whose file's types have no code at its line is reported as not bound.
    /// </summary>
    private static void Bind(SoftDebuggerSession session, BreakEventInfo<ModuleMirror>[] infos, IEnumerable<TypeMirror> loaded)
    {
      foreach (var info in infos)
      {
        var breakpoint = (LineBreakpoint) info.BreakEvent;
        var types = loaded.Where(type => type.GetSourceFiles(true).Any(breakpoint.FileName.Match)).ToArray();
        if (types.Length == 0) continue;
        var locations = types.SelectMany(type => type.GetMethods())
          .Select(method => method.Locations.FirstOrDefault(location => location.LineNumber == breakpoint.Line && breakpoint.FileName.Match(location.SourceFile)))
          .Where(location => location != null).ToArray();
        foreach (var location in locations)
        {
          var request = session.VirtualMachine.CreateBreakpointRequest(location);
          info.AddBindingBreakEvent(new SoftDebuggerBindingLineBreakpointRequest(breakpoint.Lifetime, request, location.ILOffset,
            location.Method.Id, location.Method.DeclaringType.Module.Id, session, false));
          request.Enable();
          info.SetStatus(BreakEventStatus.Bound, null);
          Console.WriteLine($"Breakpoint {breakpoint.FileName.ShortName}:{breakpoint.Line} bound in {location.Method.DeclaringType.FullName}.{location.Method.Name} at IL offset {location.ILOffset}");
        }
        if (locations.Length == 0 && info.Status == 0)
        {
          info.SetStatus(BreakEventStatus.NotBound, $"No executable code at line {breakpoint.Line}");
          Console.WriteLine($"Breakpoint {breakpoint.FileName.ShortName}:{breakpoint.Line} not bound: {info.StatusMessage}");
        }
      }
    }

    /// <summary>Takes the next step, if any is left, on the stopped thread and lets the runtime run to it: over through the session, into with a request of its own.</summary>
    private static bool Step(SoftDebuggerSession session, ThreadMirror thread, Queue<string> steps)
    {
      if (steps.Count == 0) return false;
      var kind = steps.Dequeue();
      Console.WriteLine($"Step {kind}");
      session.ThreadsManager.SetActiveThread(thread);
      if (kind == "over")
        session.StepLine();
      else
      {
        var request = session.VirtualMachine.CreateStepRequest(thread);
        request.Depth = StepDepth.Into;
        request.Size = StepSize.Line;
        request.Enable();
        session.Resume();
      }
      return true;
    }

    /// <summary>The stopped thread's frames, each with its method, file and line, and its arguments and locals as the session renders them.</summary>
    private static void PrintFrames(SoftDebuggerSession session, ThreadMirror thread)
    {
      session.ThreadsManager.SetActiveThread(thread);
      foreach (var frame in session.ActiveThread.CallStack.Frames.Cast<Mono.Debugging.Backend.CallStacks.IStackFrame<Mono.Debugger.Soft.StackFrame>>())
      {
        Console.WriteLine($"Frame {frame.Index}: {frame.Frame.Method.DeclaringType.FullName}.{frame.Frame.Method.Name} at {frame.Frame.FileName}:{frame.Frame.LineNumber}");
        MonoFrameValues.Print(frame);
      }
    }

    private static FieldInfoMirror FindField(TypeMirror type, string name) => type.GetField(name) ?? FindField(type.BaseType, name);

    /// <summary>
    /// Compiles the program with Roslyn against Mono's class libraries, with its symbols as a portable PDB beside it (Mono's
    /// debugger agent and the engine's symbol reader both read that format).
    /// </summary>
    public static string BuildWithRoslyn(string source)
    {
      var exe = Path.Combine(Path.GetTempPath(), "debug-mono-" + Guid.NewGuid().ToString("N"), Path.GetFileNameWithoutExtension(source) + ".exe");
      Directory.CreateDirectory(Path.GetDirectoryName(exe));
      var tree = Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(File.ReadAllText(source), path: source, encoding: System.Text.Encoding.UTF8);
      var compilation = Microsoft.CodeAnalysis.CSharp.CSharpCompilation.Create(Path.GetFileNameWithoutExtension(exe), new[] { tree },
        new[] { "mscorlib.dll", "System.dll", "System.Core.dll" }.Select(name => Microsoft.CodeAnalysis.MetadataReference.CreateFromFile("/usr/lib/mono/4.5/" + name)),
        new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(Microsoft.CodeAnalysis.OutputKind.ConsoleApplication, optimizationLevel: Microsoft.CodeAnalysis.OptimizationLevel.Debug));
      using (var pe = File.Create(exe))
      using (var pdb = File.Create(Path.ChangeExtension(exe, ".pdb")))
      {
        var result = compilation.Emit(pe, pdb, options: new Microsoft.CodeAnalysis.Emit.EmitOptions(debugInformationFormat: Microsoft.CodeAnalysis.Emit.DebugInformationFormat.PortablePdb, pdbFilePath: Path.ChangeExtension(exe, ".pdb")));
        if (!result.Success) throw new InvalidOperationException("compiling " + source + " failed: " + string.Join("; ", result.Diagnostics));
      }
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
