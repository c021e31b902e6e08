// Stands in for the out-of-process UI framework's starter of a UI process: serves the process's backend protocol on a loopback port, binds the owner's model to it and runs `dotnet <name>.dll` from the given folder with the ports of both servers.
using System;
using System.Diagnostics;
using System.Net;
using JetBrains.Application.Processes;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Util;

namespace JetBrains.AvaloniaExternal.Backend;

public class ExternalProcessStarter<TModel> : IExternalProcessStarter where TModel : RdExtBase
{
  private readonly FileSystemPath myDirectory;
  private readonly string myProcessName;
  private readonly ExternalProcessKind myKind;
  private readonly string myCommandLineArguments;
  private readonly IExternalProcessEnvironmentMutator myMutator;
  private readonly ILogger myLogger;
  private readonly IProcessStartInfoPatcher myPatcher;
  private readonly IExternalProcessFacade<TModel> myFacade;
  private readonly IScheduler? myScheduler;

  public ExternalProcessStarter(FileSystemPath directory, string processName, ExternalProcessKind kind, string commandLineArguments,
    Lifetime lifetime, IExternalProcessEnvironmentMutator mutator, ILogger logger, IShellLocks shellLocks,
    IProcessStartInfoPatcher patcher, IExternalProcessFacade<TModel> facade, IScheduler? scheduler = null)
  {
    myDirectory = directory;
    myProcessName = processName;
    myKind = kind;
    myCommandLineArguments = commandLineArguments ?? "";
    myMutator = mutator;
    myLogger = logger;
    myPatcher = patcher;
    myFacade = facade;
    myScheduler = scheduler;
  }

  /// <summary>
  /// The owner's state goes Initializing, then Running once the process connects; a missing program, a failed start or
  /// the process's exit put it in Error and end the process lifetime. When that lifetime ends, the protocol ends first
  /// (the process sees its IDE go and shuts down); the process is waited for and killed only if it does not exit.
  /// </summary>
  public void Start(Lifetime processLifetime, ExternalProcessFrontendPorts frontendPorts)
  {
    var definition = processLifetime.CreateNested();
    var lifetime = definition.Lifetime;
    Process? process = null;
    // Registered before the protocol, so it runs after the protocol's end.
    lifetime.OnTermination(() =>
    {
      if (process is { HasExited: false } && !process.WaitForExit(ExitTimeout)) process.Kill(true);
    });
    myFacade.AppState.Value = RemoteApplicationState.Initializing;

    var program = myDirectory / (myProcessName + ".dll");
    if (!program.ExistsFile)
    {
      myLogger.Error($"Cannot start {myProcessName}: {program} is missing");
      Fail(definition);
      return;
    }

    var scheduler = myScheduler ?? SingleThreadScheduler.RunOnSeparateThread(lifetime, myProcessName + " protocol");
    var wire = new SocketWire.Server(lifetime, scheduler, new IPEndPoint(IPAddress.Loopback, 0), myProcessName);
    var protocol = new Protocol(myProcessName, new Serializers(), new Identities(IdKind.Server), scheduler, wire, lifetime);
    var model = myFacade.CreateModel(lifetime, new ProtocolBinder(protocol, scheduler));
    model.BindProtocolModel(protocol, ProtocolModelEx.LinkOf(model.GetType()), lifetime, myLogger);
    myFacade.OnModelCreated(lifetime, model);
    wire.Connected.WhenTrue(lifetime, connected =>
    {
      myFacade.AppState.Value = RemoteApplicationState.Running;
      myFacade.OnInitialized(connected);
    });

    var startInfo = new ProcessStartInfo("dotnet") { UseShellExecute = false };
    startInfo.ArgumentList.Add(program.FullPath);
    startInfo.ArgumentList.Add("--backend-port=" + wire.Port);
    startInfo.ArgumentList.Add("--frontend-port=" + frontendPorts.RiderPort);
    if (frontendPorts.RenderPort != 0) startInfo.ArgumentList.Add("--render-port=" + frontendPorts.RenderPort);
    if (myKind.HasFlag(ExternalProcessKind.AllowGpuRenderer)) startInfo.ArgumentList.Add("--force-gpu");
    foreach (var argument in myCommandLineArguments.Split(' ', StringSplitOptions.RemoveEmptyEntries)) startInfo.ArgumentList.Add(argument);
    myMutator.Mutate(startInfo.Environment);
    myPatcher.Patch(new JetProcessStartInfo(startInfo) { Arguments = string.Join(" ", startInfo.ArgumentList) }, new JetProcessRuntimeRequest(null));
    try
    {
      process = Process.Start(startInfo)!;
      process.EnableRaisingEvents = true;
      process.Exited += (_, _) =>
      {
        myLogger.Info($"{myProcessName} exited with code {process.ExitCode}");
        Fail(definition);
      };
    }
    catch (Exception e)
    {
      myLogger.Error($"Cannot start {myProcessName}: {e.Message}");
      Fail(definition);
    }
  }

  private static readonly TimeSpan ExitTimeout = TimeSpan.FromSeconds(10);

  private void Fail(LifetimeDefinition definition)
  {
    myFacade.AppState.Value = RemoteApplicationState.Error;
    definition.Terminate();
  }
}
