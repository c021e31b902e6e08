// Stands in for the platform's external-process end point: connects a child process to its parent's protocol server, builds the model, and runs the dispatcher until told to exit.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Platform.RdFramework.ExternalProcess.Util
{
  /// <summary>
  /// The pipe handle is the loopback port of the parent's protocol server. When the environment variable named in the
  /// constructor holds a process id, the end point exits once that process is gone.
  /// </summary>
  public abstract class ProtocolEndPoint<TModel, TScheduler> where TScheduler : IScheduler
  {
    private readonly string myParentProcessPidVariable;
    private readonly LifetimeDefinition myLifetimeDefinition = new LifetimeDefinition();

    protected ProtocolEndPoint(string parentProcessPidVariable)
    {
      myParentProcessPidVariable = parentProcessPidVariable;
      Logger = JetBrains.Util.Logging.Logger.GetLogger(GetType());
    }

    protected ILogger Logger { get; }

    protected abstract string ProtocolName { get; }

    protected abstract void InitLogger(Lifetime lifetime, string path);

    protected abstract TScheduler InitDispatcher(Lifetime lifetime, ILogger logger);

    protected abstract TModel InitModel(Lifetime lifetime, Protocol protocol);

    protected abstract void OnDispatcherStarted(Lifetime lifetime, TModel protocolModel);

    protected abstract void Run(Lifetime lifetime, TScheduler dispatcher);

    public void Start(string pipeHandle, string mutexName)
    {
      var lifetime = myLifetimeDefinition.Lifetime;
      InitLogger(lifetime, Path.Combine(Path.GetTempPath(), $"{GetType().Name}-{Process.GetCurrentProcess().Id}.log"));
      Logger.Info($"Starting '{ProtocolName}' on port {pipeHandle}{(string.IsNullOrEmpty(mutexName) ? "" : ", mutex " + mutexName)}");
      WatchParent();

      var dispatcher = InitDispatcher(lifetime, Logger);
      var wire = new SocketWire.Client(lifetime, dispatcher, new IPEndPoint(IPAddress.Loopback, int.Parse(pipeHandle)));
      var protocol = new Protocol(ProtocolName, new Serializers(), new Identities(IdKind.Client), dispatcher, wire, lifetime);
      var model = InitModel(lifetime, protocol);
      dispatcher.Queue(() => OnDispatcherStarted(lifetime, model));
      Run(lifetime, dispatcher);
    }

    /// <summary>Ends everything the end point started, then the process.</summary>
    protected void Terminate(Unit _)
    {
      Logger.Info($"'{ProtocolName}' exits");
      myLifetimeDefinition.Terminate();
      Environment.Exit(0);
    }

    private void WatchParent()
    {
      if (!int.TryParse(Environment.GetEnvironmentVariable(myParentProcessPidVariable), out var pid))
        return;
      new Thread(() =>
      {
        // Polled: a runtime may not wait for a process that is not its child.
        while (IsRunning(pid))
          Thread.Sleep(1000);
        Terminate(Unit.Instance);
      }) { IsBackground = true, Name = "Parent process watcher" }.Start();
    }

    private static bool IsRunning(int pid)
    {
      try
      {
        return !Process.GetProcessById(pid).HasExited;
      }
      catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
      {
        return false;
      }
    }
  }
}
