// Stands in for the IDE's manager of its Roslyn worker process: starts the worker program the IDE names, serves it the worker model over a loopback socket, and tells when it exits.
using System;
using System.Diagnostics;
using System.Net;
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Roslyn.Host.Models;

namespace JetBrains.Roslyn.Host.ExternalProcess;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynExternalProcessManager
{
  private readonly ProcessStartInfo myWorkerStartInfo;
  private readonly SequentialLifetimes myWorkerLifetimes;

  /// <summary>The worker program is what the IDE ships; the port it is to connect to is added to its arguments.</summary>
  public RoslynExternalProcessManager(Lifetime lifetime, ProcessStartInfo workerStartInfo)
  {
    myWorkerStartInfo = workerStartInfo;
    myWorkerLifetimes = new SequentialLifetimes(lifetime);
  }

  public IViewableProperty<int?> CurrentRoslynProcessId { get; } = new ViewableProperty<int?>(null);

  public IViewableProperty<bool> WorkerExitedUnexpectedly { get; } = new ViewableProperty<bool>(false);

  /// <summary>The model of the running worker, set on its own protocol thread once bound; null while none runs.</summary>
  public IViewableProperty<RoslynWorkerModel?> Model { get; } = new ViewableProperty<RoslynWorkerModel?>(null);

  /// <summary>Stops the running worker, if any, and starts a new one.</summary>
  public void Start()
  {
    var lifetime = myWorkerLifetimes.Next();
    Model.Value = null;
    CurrentRoslynProcessId.Value = null;
    WorkerExitedUnexpectedly.Value = false;

    var scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "RoslynWorkerProtocol");
    var wire = new SocketWire.Server(lifetime, scheduler, new IPEndPoint(IPAddress.Loopback, 0), "RoslynWorker");
    var protocol = new Protocol("RoslynWorker", new Serializers(), new Identities(IdKind.Server), scheduler, wire, lifetime);
    var model = new ReflectionSerializersFacade().Activator.Activate<RoslynWorkerModel>();
    scheduler.Queue(() =>
    {
      model.Identify(protocol.Identities, RdId.Root.Mix(nameof(RoslynWorkerModel)));
      model.Bind(lifetime, protocol, nameof(RoslynWorkerModel));
      if (lifetime.IsAlive) Model.Value = model;
    });

    var startInfo = new ProcessStartInfo(myWorkerStartInfo.FileName) { UseShellExecute = false };
    foreach (var argument in myWorkerStartInfo.ArgumentList) startInfo.ArgumentList.Add(argument);
    startInfo.ArgumentList.Add(wire.Port.ToString());
    var process = Process.Start(startInfo) ?? throw new InvalidOperationException($"Can't start the Roslyn worker {startInfo.FileName}");
    process.EnableRaisingEvents = true;
    process.Exited += (_, _) =>
    {
      if (lifetime.IsAlive) WorkerExitedUnexpectedly.Value = true;
    };
    lifetime.OnTermination(() =>
    {
      if (!process.HasExited) process.Kill(true);
      process.Dispose();
    });
    CurrentRoslynProcessId.Value = process.Id;
  }
}
