// Plays the IDE and its frontend for the Roslyn host plug-in: opens a solution whose components start the worker, then watches and asks through the frontend model.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using JetBrains.Application.Components;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.ProjectsHost.SolutionHost;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;
using JetBrains.ReSharper.Daemon.SolutionAnalysis;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Features.Diagnostics;
using JetBrains.Rider.Backend.Product;
using JetBrains.Rider.Model;
using JetBrains.Roslyn.Host;

namespace Host.Jobs
{
  public class RoslynHostJob : IHostJob
  {
    public string Name => "roslyn-host";

    public string Usage => "<file.cs>: the Roslyn worker's state, a restart, and the syntax tree of the file, as the IDE frontend sees them";

    public int Run(string[] args)
    {
      // The job needs exactly one argument, naming an existing file.
      if (args.Length != 1 || !File.Exists(args[0]))
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }

      using var definition = new LifetimeDefinition();
      var ide = Open(definition.Lifetime);
      // With null as the previous pid, any ready worker is accepted.
      var (pid, ready) = ide.WaitForWorker(null);
      Console.WriteLine($"worker ready: {ready}, pid {pid}");
      // Result blocks until the measurements arrive. Bytes are turned into whole MB by integer
      // division, and a null info prints empty values.
      foreach (var (process, info) in ide.Solution.GetComponent<RiderMemoryUsageTracker>().GetMemoryUsageAsync(definition.Lifetime).Result)
        Console.WriteLine($"memory of {process}: working set {info?.WorkingSet / 1024 / 1024} MB, managed {info?.ManagedMemory / 1024 / 1024} MB");

      // The restart signal is fired on the frontend's thread, as the frontend would fire it.
      ide.Frontend(model => model.RestartRoslynWorker.Fire(Unit.Instance));
      // Passing the first pid makes the wait hold out for a different worker process.
      var (newPid, readyAgain) = ide.WaitForWorker(pid);
      Console.WriteLine($"after restart: ready {readyAgain}, pid {newPid}");

      // Each level of PathToNode indents the line by two spaces, and tokens also print their text.
      foreach (var node in ide.SyntaxTree(Path.GetFullPath(args[0])))
        Console.WriteLine($"{new string(' ', node.PathToNode.Count * 2)}{node.Kind}{(node.IsToken ? $" '{node.Data}'" : "")} [{node.Span.StartLine}:{node.Span.StartColumn}-{node.Span.EndLine}:{node.Span.EndColumn}]");
      // Success needs a restarted worker that is ready and has a pid different from the first one.
      return newPid != null && newPid != pid && readyAgain ? 0 : 1;
    }

    /// <summary>The backend with the plug-in's components in an open solution, and the frontend's side of the solution's protocol.</summary>
    public static RoslynIde Open(Lifetime lifetime, params string[] workerArguments)
    {
      var catalog = new ComponentCatalog(new[] { typeof(JetBrains.Rider.Roslyn.Host.ZoneMarker).Assembly, typeof(RoslynWorkerHost).Assembly, typeof(RiderMemoryUsageTracker).Assembly },
        typeof(IRiderBackendFeatureZone), typeof(IRiderBackendFeatureEnvironmentZone), typeof(IRiderFeatureZone), typeof(IRiderProductEnvironmentZone), typeof(IProjectModelZone),
        typeof(IRoslynHostSupportZone), typeof(PsiFeaturesImplZone), typeof(IHostSolutionZone), typeof(IRdFrameworkZone), typeof(SweaZone));
      // The shell contains only the threading component.
      var shell = new ComponentContainer(lifetime).Register(new JetBrains.Application.Threading.Threading());
      var solution = new HostSolution(lifetime, shell);

      var backendScheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "backend");
      // Port 0 lets the system pick a free loopback port, which the frontend's client then reads
      // from server.Port.
      var server = new SocketWire.Server(lifetime, backendScheduler, new IPEndPoint(IPAddress.Loopback, 0));
      // The backend and the frontend each get their own single-thread scheduler and their own end
      // of the socket.
      var backendProtocol = Bind(lifetime, server, IdKind.Server, backendScheduler, solution.GetProtocolSolution());
      var frontendScheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "frontend");
      var frontendSolution = new Solution();
      Bind(lifetime, new SocketWire.Client(lifetime, frontendScheduler, new IPEndPoint(IPAddress.Loopback, server.Port)), IdKind.Client, frontendScheduler, frontendSolution);

      // The worker runs this program's assembly as the "roslyn-worker" job, with this process id
      // and any extra arguments. The hot reload job passes a folder and a project guid here. The
      // host is DOTNET_HOST_PATH or else "dotnet".
      var worker = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
      foreach (var argument in new[] { typeof(Program).Assembly.Location, "roslyn-worker", Environment.ProcessId.ToString() }.Concat(workerArguments)) worker.ArgumentList.Add(argument);
      var editor = new EditorDocuments();
      // The instances and the catalog's solution components are all registered before Compose.
      solution.Register(new SolutionModel(solution.GetProtocolSolution())).Register(backendProtocol).Register(worker).Register(editor)
        .Register(catalog.ComponentsMarkedWith(typeof(SolutionComponentAttribute))).Compose();
      return new RoslynIde(solution, frontendSolution, frontendScheduler, editor, lifetime);
    }

    private static IProtocol Bind(Lifetime lifetime, IWire wire, IdKind kind, IScheduler scheduler, Solution solution)
    {
      // Identities(kind) keeps the ids made by the server separate from those made by the client.
      var protocol = new Protocol(kind.ToString(), new Serializers(), new Identities(kind), scheduler, wire, lifetime);
      // Both ends give the solution the same root id and bind it under the same name, so the two
      // sides' models pair up.
      solution.Identify(protocol.Identities, RdId.Root.Mix("solution"));
      solution.Bind(lifetime, protocol, "solution");
      return protocol;
    }
  }

  /// <summary>The IDE with the Roslyn host plug-in running: its open solution and what its frontend sees.</summary>
  public class RoslynIde(HostSolution solution, Solution frontendSolution, IScheduler frontendScheduler, EditorDocuments editor, Lifetime lifetime)
  {
    /// <summary>
    /// The frontend model is taken once from the frontend's solution.
    /// </summary>
    private readonly RoslynFrontendModel frontendModel = frontendSolution.GetRoslynFrontendModel();

    public HostSolution Solution => solution;

    /// <summary>The frontend's side of the solution's protocol model.</summary>
    public Solution FrontendSolution => frontendSolution;

    /// <summary>The documents open in the IDE's editor.</summary>
    public EditorDocuments Editor => editor;

    /// <summary>
    /// The action is only queued on the frontend's thread. The caller goes on without waiting for
    /// it.
    /// </summary>
    public void Frontend(Action<RoslynFrontendModel> action) => frontendScheduler.Queue(() => action(frontendModel));

    /// <summary>Waits (up to 90 s) until the frontend shows a ready worker with a process id other than the given one.</summary>
    public (int? Pid, bool Ready) WaitForWorker(int? previousPid)
    {
      // There are 900 polls 100 ms apart, about 90 seconds in all. The properties are read from
      // the caller's thread.
      for (var i = 0; i < 900; i++)
      {
        var pid = frontendModel.CurrentRoslynProcessPid.HasValue ? frontendModel.CurrentRoslynProcessPid.Value : null;
        var ready = frontendModel.RoslynReady.HasValue && frontendModel.RoslynReady.Value;
        // The wait returns at once when a ready worker shows a pid that differs from previousPid.
        if (pid != null && pid != previousPid && ready) return (pid, true);
        Thread.Sleep(100);
      }
      // After the timeout, the last pid seen is returned, which may equal previousPid, together
      // with false.
      return (frontendModel.CurrentRoslynProcessPid.HasValue ? frontendModel.CurrentRoslynProcessPid.Value : null, false);
    }

    /// <summary>Opens the frontend's syntax tree viewer and asks for the file's tree: its nodes and tokens in order.</summary>
    public IReadOnlyList<RdRoslynSyntaxItemFrontend> SyntaxTree(string path)
    {
      // The queue is concurrent because updates are added on the frontend's thread while the
      // caller later reads them.
      var items = new ConcurrentQueue<RdRoslynSyntaxItemFrontend>();
      var done = new ManualResetEventSlim();
      Frontend(model =>
      {
        // The viewer model is created through the reflection activator and installed on the
        // frontend model. Its updates are then advised, skipping those with no node.
        var viewer = new ReflectionSerializersFacade().Activator.Activate<RoslynSyntaxTreeFrontendModel>();
        model.RoslynSyntaxTree.Value = viewer;
        viewer.SyntaxTreeUpdates.Advise(lifetime, e => { if (e.Node != null) items.Enqueue(e.Node); });
      });
      // The pause gives the installed viewer time to bind before the request is sent.
      Thread.Sleep(500);
      // Done is set when the call's result arrives.
      Frontend(model => model.RoslynSyntaxTree.Value.UpdateRoslynSyntaxTree.Start(lifetime, path).Result.Advise(lifetime, _ => done.Set()));
      // The wait gives up after 30 s, and the nodes collected so far are returned.
      done.Wait(TimeSpan.FromSeconds(30));
      // The short sleep lets late updates that are already on their way join the queue.
      Thread.Sleep(300);
      return items.ToList();
    }
  }
}
