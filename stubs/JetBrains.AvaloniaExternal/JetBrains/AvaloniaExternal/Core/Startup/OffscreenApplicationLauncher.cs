// Stands in for the UI host core's launcher: connects to the IDE backend's and frontend's protocol servers, binds the application and IDE models and ends the process when the backend goes away.
using System;
using System.Net;
using System.Reflection;
using Avalonia.Threading;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Model.BackgroundTask;
using JetBrains.Rider.Model.Dialog;
using JetBrains.Rider.Model.MessageBox;
using JetBrains.Rider.Model.Notifications;
using JetBrains.Util;

namespace JetBrains.AvaloniaExternal.Core.Startup
{
  public abstract class OffscreenApplicationLauncher<TBackendAppModel, TRiderAppModel>
    where TBackendAppModel : RdExtBase, new()
    where TRiderAppModel : RdExtBase, new()
  {
    private readonly Lifetime myLifetime;
    private readonly Action myTerminationCleanup;
    private readonly ExternalProcessArguments myProcessArgs;
    private readonly IRootProvider<TBackendAppModel, TRiderAppModel> myRootProvider;

    protected OffscreenApplicationLauncher(Lifetime lifetime, Action terminationCleanup, IThreading threading,
      ExternalProcessArguments processArgs, bool isInternal, IRootProvider<TBackendAppModel, TRiderAppModel> rootProvider)
    {
      myLifetime = lifetime;
      myTerminationCleanup = terminationCleanup ?? throw new ArgumentNullException(nameof(terminationCleanup));
      myProcessArgs = processArgs ?? throw new ArgumentNullException(nameof(processArgs));
      myRootProvider = rootProvider;
      IsInternal = isInternal;
      Logger = JetBrains.Util.Logging.Logger.GetLogger(GetType());
    }

    protected ILogger Logger { get; }

    protected bool IsInternal { get; }

    /// <summary>Names this process's shared resources: the entry assembly's name.</summary>
    protected string AppName => Assembly.GetEntryAssembly()?.GetName().Name ?? GetType().Name;

    /// <summary>The lifetime of the current connection to the IDE; terminated before and after it.</summary>
    public IViewableProperty<Lifetime> ProcessLifetime { get; } = new ViewableProperty<Lifetime>(Lifetime.Terminated);

    /// <summary>Runs on the Avalonia UI thread: the frontend's side first, as the backend's startup windows need its window binder.</summary>
    public void Launch()
    {
      if (!Dispatcher.UIThread.CheckAccess())
      {
        Dispatcher.UIThread.Post(Launch);
        return;
      }

      Connect(null);
    }

    /// <summary>Connects with the given protocol scheduler, without the UI thread: at once when <paramref name="synchronous"/>, so a failure reaches the caller, else queued on the scheduler.</summary>
    public void Launch(IScheduler scheduler, bool synchronous)
    {
      if (synchronous) Connect(scheduler);
      else scheduler.Queue(() => Connect(scheduler));
    }

    private void Connect(IScheduler? protocolScheduler)
    {
      var processDefinition = myLifetime.CreateNested();
      var processLifetime = processDefinition.Lifetime;
      var initFinished = new Signal<Unit>();
      var processTerminated = new Signal<Unit>();
      var scheduler = protocolScheduler ?? CreateScheduler(processLifetime, "ProtocolScheduler");

      var riderProtocol = CreateProtocol("Rider Protocol", myProcessArgs.RiderPort, scheduler, processLifetime, myRootProvider?.FrontendSerializers ?? GetRiderSerializers());
      var riderModel = myRootProvider?.FrontendRoot ?? new TRiderAppModel();
      riderModel.BindProtocolModel(riderProtocol, ProtocolModelEx.LinkOf(typeof(TRiderAppModel)), processLifetime, Logger);
      var dialogModel = Bound(new DialogModel(), riderProtocol, processLifetime);
      var notificationsModel = Bound(new NotificationsModel(), riderProtocol, processLifetime);
      var messageBoxModel = Bound(new MessageBoxModel(), riderProtocol, processLifetime);
      var backgroundTasksModel = Bound(new BackgroundTasksModel(), riderProtocol, processLifetime);
      ConfigureRiderModels(riderModel, dialogModel, notificationsModel, messageBoxModel, backgroundTasksModel, processLifetime);
      InitRiderProtocolEntities(processLifetime, riderProtocol, initFinished, processTerminated);

      var backendProtocol = CreateProtocol("Backend Protocol", myProcessArgs.BackendPort, scheduler, processLifetime, myRootProvider?.BackendSerializers ?? new Serializers());
      var backendModel = myRootProvider?.BackendRoot ?? new TBackendAppModel();
      backendModel.BindProtocolModel(backendProtocol, ProtocolModelEx.LinkOf(typeof(TBackendAppModel)), processLifetime, Logger);
      ConfigureBackendModel(backendModel, processLifetime);
      InitBackendProtocolEntities(processLifetime, backendProtocol, initFinished, processTerminated);

      var wasConnected = false;
      backendProtocol.Wire.Connected.Advise(processLifetime, connected =>
      {
        if (wasConnected && !connected)
          (protocolScheduler == null ? a => Dispatcher.UIThread.Post(a) : (Action<Action>) scheduler.Queue)(() =>
          {
            Logger.Info("The IDE backend has disconnected: terminating");
            processTerminated.Fire(Unit.Instance);
            processDefinition.Terminate();
            myTerminationCleanup();
          });
        wasConnected |= connected;
      });
      initFinished.Fire(Unit.Instance);
    }

    private T Bound<T>(T model, IProtocol protocol, Lifetime lifetime) where T : RdExtBase
    {
      model.BindProtocolModel(protocol, typeof(T).Name, lifetime, Logger);
      return model;
    }

    protected virtual void ConfigureBackendModel(TBackendAppModel backendAppModel, Lifetime lifetime)
    {
    }

    protected virtual void ConfigureRiderModels(TRiderAppModel riderAppModel, DialogModel dialogModel,
      NotificationsModel notificationsModel, MessageBoxModel messageBoxModel, BackgroundTasksModel backgroundTasksModel, Lifetime lifetime)
    {
    }

    protected virtual void InitRiderProtocolEntities(Lifetime processLifetime, IProtocol riderProtocol,
      ISignal<Unit> initFinished, ISignal<Unit> processTerminated)
    {
    }

    protected virtual void InitBackendProtocolEntities(Lifetime processLifetime, IProtocol backendProtocol,
      ISignal<Unit> initFinished, ISignal<Unit> processTerminated)
    {
    }

    protected IScheduler CreateScheduler(Lifetime lifetime, string name) => SingleThreadScheduler.RunOnSeparateThread(lifetime, name);

    protected ISerializers GetRiderSerializers() => new Serializers();

    /// <summary>A client end that connects to the IDE's server on this machine's loopback address.</summary>
    protected IProtocol CreateProtocol(string name, int port, IScheduler scheduler, Lifetime lifetime, ISerializers serializers)
    {
      var wire = new SocketWire.Client(lifetime, scheduler, new IPEndPoint(IPAddress.Loopback, port), name);
      return new Protocol(name, serializers, new Identities(IdKind.Client), scheduler, wire, lifetime);
    }
  }
}
