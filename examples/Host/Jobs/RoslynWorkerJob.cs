// Plays the Roslyn worker program: connects to the IDE's port, parses files with Roslyn for the syntax tree viewer, reports its memory.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;
using JetBrains.Roslyn.Common.Models;
using JetBrains.Roslyn.Host.Enums;
using JetBrains.Roslyn.Host.Models;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Host.Jobs
{
  /// <summary>
  /// Serves the worker side: it connects as a client to the IDE on the loopback port, binds
  /// RoslynWorkerModel, and returns once the IDE process is gone.
  /// </summary>
  public class RoslynWorkerJob : IHostJob
  {
    public string Name => "roslyn-worker";

    public string Usage => "<ide pid> [<project folder> <project guid>] <port>: the Roslyn worker the IDE starts (the other roslyn-* jobs start it)";

    public int Run(string[] args)
    {
      // Two forms are accepted: "<pid> <port>" or "<pid> <folder> <guid> <port>", and the port is
      // always the last argument. The guid is checked here so the later Guid.Parse calls cannot
      // throw.
      if (args.Length is not (2 or 4) || !int.TryParse(args[0], out var idePid) || !int.TryParse(args[^1], out var port) || args.Length == 4 && !Guid.TryParse(args[2], out _))
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }

      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      // All model setup and every handler run on this one thread.
      var scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "worker");
      var wire = new SocketWire.Client(lifetime, scheduler, new IPEndPoint(IPAddress.Loopback, port), "worker");
      // Client identities keep the ids this side creates apart from the server's.
      var protocol = new Protocol("worker", new Serializers(), new Identities(IdKind.Client), scheduler, wire, lifetime);
      var activator = new ReflectionSerializersFacade().Activator;
      // The model is created here, but it is identified and bound on the scheduler thread below.
      var model = activator.Activate<RoslynWorkerModel>();
      scheduler.Queue(() =>
      {
        // Identify must come before Bind; the id is the root id mixed with the model's name.
        model.Identify(protocol.Identities, RdId.Root.Mix(nameof(RoslynWorkerModel)));
        model.Bind(lifetime, protocol, nameof(RoslynWorkerModel));
        model.CollectMemoryConsumptionInfo.Set((_, _) =>
        {
          using var self = Process.GetCurrentProcess();
          // Working set, managed heap size without forcing a collection, and peak working set.
          return RdTask.Successful(new RdMemoryConsumptionInfo(self.WorkingSet64, GC.GetTotalMemory(false), self.PeakWorkingSet64));
        });
        var syntaxTree = activator.Activate<RdRoslynSyntaxTreeBackendModel>();
        model.RoslynSyntaxTree.Value = syntaxTree;
        // Shared across requests, so each parse gets the next version number: the first is 1, the
        // second 2.
        var version = 0;
        syntaxTree.UpdateRoslynSyntaxTree.Set((_, path) =>
        {
          // The file is read from disk on every request; the path is passed so spans refer to it.
          var root = CSharpSyntaxTree.ParseText(File.ReadAllText(path), path: path).GetRoot();
          var id = 0;
          // The root goes out first with id 0 and an empty path; descendants follow in pre-order
          // with ids 1, 2, and so on, in the same order that Descendants yields them.
          syntaxTree.SyntaxTreeUpdates.Fire(new RdSyntaxTreeNewVersionEventBackend(++version, id++, Item(root, new List<int>())));
          foreach (var (node, nodePath) in Descendants(root, new List<int>()))
            syntaxTree.SyntaxTreeUpdates.Fire(new RdSyntaxTreeAddEventBackend(id++, Item(node, nodePath)));
          return RdTask.Successful(true);
        });
        // Source generators and hot reload are only set up when a folder and guid were given.
        if (args.Length == 4)
          RoslynWorkerSourceGenerators.Watch(lifetime, args[1], Guid.Parse(args[2]), scheduler, model.SourceGeneratedFiles);
        if (args.Length == 4)
          model.RoslynHotReloadManagerModel.Advise(lifetime, manager =>
          {
            // Advise also reports the current value, which is null until the IDE sets a manager.
            if (manager == null) return;
            // Each session builds a new RoslynWorkerHotReload, so the folder is compiled again
            // from disk.
            manager.StartHotReloadSession.Set((_, _) => RdTask.Successful(new RoslynWorkerHotReload(args[1], Guid.Parse(args[2])).StartSession()));
            manager.Ready.Fire(Unit.Instance);
          });
        // These are set last, after every handler is in place, so the IDE never sees Ready before
        // it can call them.
        model.SyncStatus.Value = RoslynSyncStatus.WaitingForResults;
        model.Ready.Value = true;
        model.Events.Fire(new RdRoslynEventBackend(RoslynEvent.WorkerStarted, $"pid {Environment.ProcessId}"));
      });

      // Polls every 500 ms; an exited IDE process, or a pid that no longer exists
      // (ArgumentException), ends the run, and disposing the definition then stops the scheduler
      // and wire.
      while (lifetime.IsAlive)
      {
        Thread.Sleep(500);
        try
        {
          using var ide = Process.GetProcessById(idePid);
          if (ide.HasExited) return 0;
        }
        catch (ArgumentException)
        {
          return 0;
        }
      }
      return 0;
    }

    /// <summary>
    /// Pre-order walk; a path lists child indices from the root. For example, [0, 2] is the third
    /// child of the root's first child.
    /// </summary>
    private static IEnumerable<(SyntaxNodeOrToken, List<int>)> Descendants(SyntaxNodeOrToken parent, List<int> path)
    {
      var children = parent.ChildNodesAndTokens().ToList();
      for (var i = 0; i < children.Count; i++)
      {
        var childPath = path.Append(i).ToList();
        yield return (children[i], childPath);
        foreach (var descendant in Descendants(children[i], childPath)) yield return descendant;
      }
    }

    /// <summary>
    /// Nodes are named by their runtime syntax class and tokens by "SyntaxToken"; only tokens carry
    /// text, and line and character positions are zero-based.
    /// </summary>
    private static RdRoslynSyntaxItemBackend Item(SyntaxNodeOrToken item, List<int> path)
    {
      var span = item.GetLocation()!.GetLineSpan();
      return new RdRoslynSyntaxItemBackend(path, item.IsToken ? "SyntaxToken" : item.AsNode()!.GetType().Name, item.Kind().ToString(), item.IsToken,
        new RdSpanBackendModel(span.StartLinePosition.Line, span.StartLinePosition.Character, span.EndLinePosition.Line, span.EndLinePosition.Character),
        item.IsToken ? item.ToString() : "", null);
    }
  }
}
