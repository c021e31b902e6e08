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
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;
using Mono.Debugging.Soft.Steppers;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Threading;
using Mono.Debugging.Soft.RuntimeEvents;
using StackFrame = Mono.Debugger.Soft.StackFrame;

namespace Host.Jobs
{
  public class DebugMonoJob : IHostJob
  {
    public string Name => "debug-mono";

    public string Usage => " [<program.cs|program.exe> [<file>:<line>[,<file>:<line>...] [<expression>]] [--step <into|over>[,...]] [--set-next <IL offset>] [-- <program args>]]: runs the program under mono's debugger agent, reports the session's start, VM version, active thread, loaded assemblies, the program's symbols (its portable PDB's documents), the types the runtime reports for the breakpoints' file as they load, each breakpoint bound or not, the stopped thread's frames with their arguments and locals at each hit, the expression evaluated in the top frame (or its error), the next statement moved at the first hit, the lines that steps after the first hit reach, an unhandled exception's type and message, and exit";

    public int Run(string[] args)
    {
      // Arguments after "--" are joined with spaces and passed to the program as they stand, then
      // cut off before the rest is parsed. For example, "a.exe -- x y" gives programArgs "x y" and
      // leaves args as ["a.exe"].
      var dashes = Array.IndexOf(args, "--");
      var programArgs = dashes < 0 ? "" : string.Join(" ", args.Skip(dashes + 1));
      if (dashes >= 0) args = args.Take(dashes).ToArray();
      // The "--set-next" flag and its value are removed from the middle of args, so it may come
      // before or after the positional arguments.
      var setNext = Array.IndexOf(args, "--set-next");
      var nextStatement = setNext < 0 ? (int?) null : int.Parse(args[setNext + 1]);
      if (setNext >= 0) args = args.Take(setNext).Concat(args.Skip(setNext + 2)).ToArray();
      var step = Array.IndexOf(args, "--step");
      // Steps are queued in the order given, and each stop after a hit takes one of them. For
      // example, "over,into" gives an over step at the next stop, an into step at the one after,
      // and plain continuing after that.
      var steps = new Queue<string>(step < 0 ? Array.Empty<string>() : args[step + 1].Split(','));
      // Everything from "--step" on is dropped, so positional arguments must come before it.
      if (step >= 0) args = args.Take(step).ToArray();
      var program = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Debugger/MonoSample/Sample.cs"));
      var source = Path.ChangeExtension(program, ".cs");
      var at = args.Length > 1 ? args[1] : source + ":14," + source + ":16";
      var breakpoints = at.Split(',').Select(point => new LineBreakpoint(Lifetime.Eternal,
        new HostUserDebugPath(Path.GetFullPath(point.Substring(0, point.LastIndexOf(':')))), int.Parse(point.Substring(point.LastIndexOf(':') + 1)), 0, true, false)).ToArray();
      // Only the first breakpoint's file is used when listing types as they load.
      var breakpoint = breakpoints[0];
      var expression = args.Length > 2 ? args[2] : null;
      // A .cs program is compiled to a temporary .exe with a portable PDB, and that .exe is what
      // mono runs.
      if (program.EndsWith(".cs")) program = BuildWithRoslyn(program);

      // The agent runs as a server (server=y) on this loopback port, and the session connects to
      // it below.
      var port = FreePort();
      // Standard output is redirected so the program's output can be read in one piece after it
      // exits.
      using var mono = Process.Start(new ProcessStartInfo("mono",
        $"--debug --debugger-agent=transport=dt_socket,server=y,address=127.0.0.1:{port} \"{program}\" {programArgs}") { RedirectStandardOutput = true });

      var assemblies = DebuggerContainer.FindAssemblies();
      using var container = DebuggerContainer.Build(assemblies);
      using var lifetime = new LifetimeDefinition();
      // The session scope adds the engine's session instance under all its interfaces, and one
      // QueuedTasks per scope.
      using var scope = DebuggerContainer.BeginSession(container, assemblies, SoftDebuggerType.Instance, builder =>
      {
        builder.RegisterInstance(new SoftDebuggerSession(lifetime.Lifetime, Logger.GetLogger(typeof(SoftDebuggerSession)),
          new DebuggerSessionOptions { EvaluationOptions = new EvaluationOptions { PublicMembers = true, NonPublicMembers = true, TryInterpret = true } })).AsSelf().AsImplementedInterfaces();
        // This thread is the debugger's main thread: the runtime's events are handled on it.
        builder.RegisterType<QueuedTasks>().As<IQueuedTasks>().InstancePerLifetimeScope();
      });
      // The session is resolved, but its components are assigned one by one, and every assignment
      // must happen before Connect.
      var session = scope.Resolve<SoftDebuggerSession>();
      // The session is the engine's own instance: the components it calls are handed in as the worker's container would.
      session.QueuedTasks = scope.Resolve<IQueuedTasks>();
      session.ThreadsManager = scope.Resolve<IThreadsManager<ThreadMirror>>();
      session.SymbolReaderFactory = scope.Resolve<IManagedSymbolReaderFactory>();
      session.MetadataStorage = scope.Resolve<Mono.Debugging.Tools.IMetadataStorage<ModuleMirror>>();
      session.ModulesExternalSymbolsProvider = scope.Resolve<Mono.Debugging.ModuleSymbols.External.IModulesExternalSymbolsProvider>();
      ((Mono.Debugging.Client.DebuggerSession<Value>) session).AppDomainsManager = scope.Resolve<SoftDebuggerAppDomainsManager>();
      session.BreakpointsManager = scope.Resolve<SoftDebuggerBreakpointsManager>();
      session.SoftRuntimeEventsManager = scope.Resolve<SoftRuntimeEventsManager>();
      session.AssemblyEventsProcessor = scope.Resolve<SoftAssemblyEventsProcessor>();
      session.Stepper = scope.Resolve<SoftStepper>();
      session.BackendModulesManager = scope.Resolve<IBackendModulesManager>();
      session.OperationsController = scope.Resolve<Mono.Debugging.Tools.IOperationsController>();
      session.DebuggerOutput += (_, text) => Console.WriteLine(text);
      // Module handlers run for every module, so symbols are loaded for each one, but only the
      // program's own module is reported.
      session.ModuleLoaded += (_, e) =>
      {
        // As the debugger worker, the symbols beside each loaded module are read at once.
        e.ModuleInfo.Symbols.Load(Mono.Debugging.ModuleSymbols.SymbolsSearchPlace.Local);
        // The comparison is by full path, which is why the program path was made absolute.
        if (e.FileLocation != program) return;
        var symbols = ((SoftDebuggerModuleInfo) e.ModuleInfo).Symbols;
        Console.WriteLine($"Symbols of {Path.GetFileName(program)}: {(symbols.GetInternalSymbolsInfo().IsPortable() ? "Portable" : "not portable")}, documents: {string.Join(", ", symbols.GetDocuments().Select(document => document.Url.OriginUrl))}");
      };
      // Counts target events that carry a soft-debugger thread. Only the first of them applies
      // --set-next.
      var stops = 0;
      session.TargetEvent += (_, e) =>
      {
        Console.WriteLine($"Session reports {e.Type}" + (e is TargetExitedEventArgs exited ? $", exit code {exited.ExitCode}" : ""));
        // Events without such a thread stop here: nothing more is printed and no next command is
        // queued for them.
        if (e.Thread is not IThread<ThreadMirror> thread) return;
        // Frames and evaluation read session.ActiveThread, so the stopped thread is made active
        // first.
        session.ThreadsManager.SetActiveThread(thread);
        if (e.Type == TargetEventType.TargetHitBreakpoint && e.BreakEvent is LineBreakpoint hit)
        {
          Console.WriteLine($"Breakpoint hit: {hit.FileName.ShortName}:{hit.Line}, thread {thread.Thread.Id}");
          Console.WriteLine("Threads: " + string.Join(", ", session.GetThreads().Select(other => $"{other.Id}" + (other == session.ActiveThread ? " (active)" : ""))));
          PrintFrames(session, thread.Thread);
          if (expression != null) Evaluate(session, expression);
        }
        else if (e is ExceptionTargetEventArgs && session.ActiveExceptionsByThread.TryGetValue(thread.Id, out var exception))
        {
          Console.WriteLine($"Unhandled exception: {exception.Type.FullName}: {(exception.GetValue(FindField(exception.Type, "_message")) as StringMirror)?.Value}");
          PrintFrames(session, thread.Thread);
        }
        else if (e is StepCompletedTargetEventArgs && thread.CallStack.TopFrame is IStackFrame<StackFrame> { Frame: var top })
          Console.WriteLine($"Stepped to {top.Method.DeclaringType.FullName}.{top.Method.Name} at {Path.GetFileName(top.FileName)}:{top.LineNumber}");
        // "stops++ == 0" is true only on the first threaded event, so the next statement is moved
        // at most once. The line is then read again from the thread's top frame to show where
        // execution now stands.
        if (stops++ == 0 && nextStatement is int offset)
          Console.WriteLine($"Next statement set at IL offset {session.SetNextStatement(offset, false)}, line {thread.Thread.GetFramesDirectly()[0].LineNumber}");
        // As the IDE, the user's next command (a step or continue) comes as a request once the stop is handled.
        session.QueuedTasks.QueueUserRequestToMainThread("Next command", () =>
        {
          if (!Step(session, thread.Thread, steps))
            session.ThreadsManager.ContinueWithTimeStamp();
        });
      };

      // Breakpoints are added before the session connects, and every later status change of each
      // one is printed.
      foreach (var point in breakpoints)
        session.BreakpointsManager.Add(point).StatusChanged += (breakEvent, status, message) => PrintStatus(session, (LineBreakpoint) breakEvent, status, message);
      // This blocks until the agent accepts the connection or the retries run out.
      ConnectWhenListening(session, new IPEndPoint(IPAddress.Loopback, port));
      // VirtualMachine is read only after Connect and is captured for the handlers below.
      var vm = session.VirtualMachine;
      // At process start the first VM thread is made active and the catchpoint is added, before
      // any of the program's own code could throw.
      session.SoftRuntimeEventsManager.ProcessStarted.Advise(lifetime.Lifetime, _ =>
      {
        Console.WriteLine($"Session started: {vm.Version.VMVersion}, protocol {vm.Version.MajorVersion}.{vm.Version.MinorVersion}");
        session.ThreadsManager.SetActiveThread(vm.GetThreadsDirectly()[0]);
        Console.WriteLine($"Active thread: {session.ActiveThread.Id}, state {session.ActiveThread.GetState()}");
        // The IDE's default exception breakpoint: stop on any exception that nothing catches.
        session.BreakpointsManager.Add(new Catchpoint(Lifetime.Eternal, "System.Exception", true, true, true, false, false, true));
      });
      // Each type load prints every type the VM currently has for the first breakpoint's file,
      // looked up by its short name.
      session.SoftRuntimeEventsManager.TypeLoaded.Advise(lifetime.Lifetime, type => Console.WriteLine($"Type loaded: {type.FullName}; types in {breakpoint.FileName.ShortName}: " +
        string.Join(", ", VirtualMachineUtil.ForceGetTypesForSourceFile(vm, breakpoint.FileName.ShortName).Select(loaded => loaded.FullName))));
      // Event processing starts first. The pump then runs queued handlers and user requests on
      // this thread until the session reports exit.
      session.RunEventsProcessing();
      session.QueuedTasks.Pump(() => session.HasExited);
      mono.WaitForExit();
      Console.WriteLine($"Process exit code {mono.ExitCode}");
      Console.Write("Program output: " + mono.StandardOutput.ReadToEnd());
      // The job returns 0 whatever the program's exit code was.
      return 0;
    }

    /// <summary>A breakpoint's binding as the session's breakpoints manager reports it: where it is bound, or why not.</summary>
    private static void PrintStatus(SoftDebuggerSession session, LineBreakpoint breakpoint, BreakEventStatus status, string message)
    {
      // Any status other than Bound prints the engine's message and nothing else.
      if (status != BreakEventStatus.Bound)
      {
        Console.WriteLine($"Breakpoint {breakpoint.FileName.ShortName}:{breakpoint.Line} not bound: {message}");
        return;
      }
      // One breakpoint can bind in several places, and each soft binding is printed.
      foreach (var binding in session.BreakpointsManager.GetBreakEventInfo(breakpoint).BindingBreakEvents.OfType<SoftDebuggerBindingBreakpointRequest>())
      {
        // The bound method is found by matching the binding's method id against the methods of
        // every type the VM has for the breakpoint's file.
        var method = VirtualMachineUtil.ForceGetTypesForSourceFile(session.VirtualMachine, breakpoint.FileName.ShortName)
          .SelectMany(type => type.GetMethods()).First(candidate => candidate.Id == binding.MethodId);
        Console.WriteLine($"Breakpoint {breakpoint.FileName.ShortName}:{breakpoint.Line} bound in {method.DeclaringType.FullName}.{method.Name} at IL offset {binding.Offset}");
      }
    }

    /// <summary>Takes the next step, if any is left, on the stopped thread and lets the runtime run to it: over as the session's line step, into through its stepper.</summary>
    private static bool Step(SoftDebuggerSession session, ThreadMirror thread, Queue<string> steps)
    {
      // An empty queue returns false, and the caller then continues the thread instead.
      if (steps.Count == 0) return false;
      var kind = steps.Dequeue();
      Console.WriteLine($"Step {kind}");
      // Any kind other than "over" is taken as a step into.
      if (kind == "over")
        session.StepLine();
      else
        session.Stepper.StepInto(new SoftStepContext(thread));
      return true;
    }

    /// <summary>The stopped thread's frames, each with its method, file and line, and its arguments and locals as the session renders them.</summary>
    private static void PrintFrames(SoftDebuggerSession session, ThreadMirror thread)
    {
      // The call stack is read through ActiveThread, so the given thread is made active first.
      session.ThreadsManager.SetActiveThread(thread);
      // The frames are cast to the soft debugger's frame type to reach the method, file and line
      // of each one.
      foreach (var frame in session.ActiveThread.CallStack.Frames.Cast<Mono.Debugging.Backend.CallStacks.IStackFrame<Mono.Debugger.Soft.StackFrame>>())
      {
        Console.WriteLine($"Frame {frame.Index}: {frame.Frame.Method.DeclaringType.FullName}.{frame.Frame.Method.Name} at {frame.Frame.FileName}:{frame.Frame.LineNumber}");
        MonoFrameValues.Print(frame);
      }
    }

    /// <summary>The expression evaluated in the active thread's top frame by the session's evaluators, as the IDE's watch shows it.</summary>
    private static void Evaluate(SoftDebuggerSession session, string expression)
    {
      // The same options drive both evaluation and rendering.
      var options = session.EvaluationOptions;
      try
      {
        Console.WriteLine("Evaluated " + MonoFrameValues.Render(session.ActiveThread.CallStack.TopFrame.EvaluateExpression(expression, options), options, false));
      }
      catch (Exception e)
      {
        Console.WriteLine($"Evaluation of {expression} failed: {e.Message}");
      }
    }

    /// <summary>
    /// Walks from the type up through its base types until a field with this name is found.
    /// </summary>
    private static FieldInfoMirror FindField(TypeMirror type, string name) => type.GetField(name) ?? FindField(type.BaseType, name);

    /// <summary>
    /// Compiles the program with Roslyn against Mono's class libraries, with its symbols as a portable PDB beside it (Mono's
    /// debugger agent and the engine's symbol reader both read that format).
    /// </summary>
    public static string BuildWithRoslyn(string source)
    {
      // Each build goes into a new directory under the temp path named with a fresh GUID, so
      // repeated runs never overwrite each other. The .exe takes the source's base name.
      var exe = Path.Combine(Path.GetTempPath(), "debug-mono-" + Guid.NewGuid().ToString("N"), Path.GetFileNameWithoutExtension(source) + ".exe");
      Directory.CreateDirectory(Path.GetDirectoryName(exe));
      // The source path is recorded in the PDB's documents. An encoding is given because Roslyn
      // will not emit debug information for text without one.
      var tree = Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(File.ReadAllText(source), path: source, encoding: System.Text.Encoding.UTF8);
      // The only references are mscorlib, System and System.Core from Mono's 4.5 profile
      // directory. Debug optimization keeps the locals and sequence points that the frames and
      // steps show.
      var compilation = Microsoft.CodeAnalysis.CSharp.CSharpCompilation.Create(Path.GetFileNameWithoutExtension(exe), new[] { tree },
        new[] { "mscorlib.dll", "System.dll", "System.Core.dll" }.Select(name => Microsoft.CodeAnalysis.MetadataReference.CreateFromFile("/usr/lib/mono/4.5/" + name)),
        new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(Microsoft.CodeAnalysis.OutputKind.ConsoleApplication, optimizationLevel: Microsoft.CodeAnalysis.OptimizationLevel.Debug));
      using (var pe = File.Create(exe))
      using (var pdb = File.Create(Path.ChangeExtension(exe, ".pdb")))
      {
        // The PDB path written into the .exe points at the file beside it.
        var result = compilation.Emit(pe, pdb, options: new Microsoft.CodeAnalysis.Emit.EmitOptions(debugInformationFormat: Microsoft.CodeAnalysis.Emit.DebugInformationFormat.PortablePdb, pdbFilePath: Path.ChangeExtension(exe, ".pdb")));
        // A failed compilation throws with all its diagnostics joined by semicolons, and nothing
        // is returned.
        if (!result.Success) throw new InvalidOperationException("compiling " + source + " failed: " + string.Join("; ", result.Diagnostics));
      }
      return exe;
    }

    public static int FreePort()
    {
      // Port 0 lets the OS choose a free port, which is read back and released for mono to use.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      var port = ((IPEndPoint) listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    /// <summary>The agent opens its port a moment after mono starts: retried for up to ten seconds.</summary>
    public static void ConnectWhenListening(SoftDebuggerSession session, IPEndPoint endPoint)
    {
      // Attempts 0 through 99 swallow socket errors and wait 100 ms each, about ten seconds in
      // all. The failure on attempt 100 propagates to the caller.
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
