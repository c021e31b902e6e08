/*
 * Builds the root scope of the backend process and starts it. The constructor registers threading
 * locks, command-line objects, protocol roots, schedulers, logging and monitoring components.
 * Which launcher and UI services are registered depends on whether Avalonia arguments were given.
 * BuildAndRun must be called after construction. It builds the launcher, logs collector, entry
 * point and scheduler, launches the application on that scheduler, and connects the Avalonia
 * service resolver to this Builder. Only then does it run the dispatcher.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Avalonia;
using BeatyBit.Armature;
using DPA.Core.Assembler;
using DPA.Core.Session;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Util;
using DPA.Core.Util.Tasks;
using DPA.Monitoring.Services;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.AvaloniaExternal.Core.Startup;
using JetBrains.AvaloniaExternal.Host.Actions;
using JetBrains.Application;
using JetBrains.Application.Environment;
using JetBrains.Application.Hosting;
using JetBrains.Application.Threading;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.Util.Tasks;
using JetBrains.DPA.Monitoring.Avalonia;
using JetBrains.DPA.Monitoring.Avalonia.Actions;
using JetBrains.DPA.Monitoring.Avalonia.ViewModel;
using JetBrains.DPA.Protocol.Backend.ShellScope;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;
using JetBrains.UI.Avalonia.Actions;
using JetBrains.UI.Avalonia.Application;
using JetBrains.UI.Avalonia.OldTheming;
using JetBrains.Application.UI.ActionsRevised.Handlers;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Application.PersistentMap;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Application.UI.ActionSystem.ActionBar;
using JetBrains.Application.DataContext;
using JetBrains.Collections.Viewable;

namespace JetBrains.DPA.Protocol.Backend.Assembler
{
  public class DpaBackendShellScope : StandardScope
  {
    public DpaBackendShellScope(Lifetime lifetime, IHostCommandLine commandLine,
      IProductCommandLine productCommandLine,
      ExternalProcessArguments externalProcessArguments,
      ExternalProcessAvaloniaArguments avaloniaArguments) : base(lifetime)
    {
      // A single ShellLocks instance is registered as ShellLocks, IShellLocks and IThreading, so
      // all three lookups share one lock object.
      var backendLocks = new ShellLocks(lifetime, null);
      Builder.Treat<ShellLocks>().AsInstance(backendLocks);
      Builder.Treat<IShellLocks>().AsInstance(backendLocks);
      Builder.Treat<IThreading>().AsInstance(backendLocks);
      Builder.Treat<ShellLifetimesComponent>().AsIs().AsSingleton(lifetime);
      // This is built right after the locks are registered and before the remaining registrations
      // follow.
      Builder.Build<ShellLifetimesComponent>();
      Builder.Treat<JetBrains.Util.ILogger>().AsInstance(Logger.GetLogger<DpaBackendShellScope>());
      Builder.Treat<ICommandLine>().AsInstance(commandLine);
      Builder.Treat<IHostCommandLine>().AsInstance(commandLine);
      Builder.Treat<IProductCommandLine>().AsInstance(productCommandLine);
      Builder.Treat<ApplicationShutdownRequests>().AsIs().AsSingleton(lifetime);
      Builder.Treat<ExternalProcessArguments>().AsInstance(externalProcessArguments);
      Builder.Treat<DispatcherRunner>().AsIs().AsSingleton(lifetime);
      Builder.Treat<ProtocolRootBuilder>().AsIs().AsSingleton(lifetime);
      Builder.Treat<MonitoringDataContainer>().AsIs().AsSingleton(lifetime);
      Builder.Treat<TimerService>().AsIs().AsSingleton(lifetime);

      // With no Avalonia arguments, the launcher is the plain DpaAppLauncher and no theme,
      // clipboard, view-model or action services are registered. With Avalonia arguments, the
      // renderer launcher is used and those UI services are added.
      if (avaloniaArguments is null)
      {
        Builder.Treat<OffscreenApplicationLauncher<DpaBackendModel, DpaRiderModel>>()
          .AsCreated<DpaAppLauncher>()
          .AsSingleton(lifetime);
      }
      else
      {
        Builder.Treat<ExternalProcessAvaloniaArguments>().AsInstance(avaloniaArguments);
        Builder.Treat<IThemeLoader>().AsCreated<SimpleThemeLoader>().AsSingleton(lifetime);

        Builder.Treat<OffscreenApplicationLauncher<DpaBackendModel, DpaRiderModel>>()
          .AsCreated<DpaAppLauncherWithRenderer>()
          .AsSingleton(lifetime);

        Builder.Treat<JetBrains.Application.UI.Components.Clipboard>()
          .AsCreated<JetBrains.UI.Avalonia.Utils.Clipboard>()
          .AsSingleton(lifetime);

        Builder.Treat<MonitoringVm>().AsIs().AsSingleton(lifetime);
        Builder.Treat<TopLevelActionBinder>().AsIs().AsSingleton(lifetime);
        // StubActionRunner stands in as the IAvaloniaActionRunner for this process.
        Builder.Treat<IAvaloniaActionRunner>().AsCreated<StubActionRunner>().AsSingleton(lifetime);
        Builder.Treat<ICustomActionExecutor>().AsCreated<CustomActionExecutor>().AsSingleton(lifetime);
      }

      // IDpaProtocolRoot and DpaRiderModel are not marked singleton. Each resolution reads
      // BackendRoot or FrontendRoot again from the singleton ProtocolRootBuilder.
      Builder.Treat<IDpaProtocolRoot>()
        .AsCreatedWith<ProtocolRootBuilder>(x => x.BackendRoot);

      Builder.Treat<ISolutionStatistics>()
        .AsCreated<SolutionStatisticsProxy>()
        .AsSingleton(lifetime);

      Builder.Treat<ITaskSchedulerManager>()
        .AsCreated<TaskSchedulerManager>()
        .AsSingleton(lifetime);
      
      Builder.Treat<PrioritySchedulers>()
        .AsIs()
        .AsSingleton(lifetime);

      Builder.Treat<DpaRiderModel>()
        .AsCreatedWith<ProtocolRootBuilder>(x => x.FrontendRoot);

      // The ExternalScheduler's string constructor parameter is filled with "ProtocolScheduler".
      // That scheduler is then adapted into the TaskScheduler registered on the next line.
      Builder.Treat<IScheduler>().AsCreated<ExternalScheduler>().UsingArguments(ForParameter.OfType<string>().UseValue("ProtocolScheduler")).AsSingleton(lifetime);
      Builder.Treat<System.Threading.Tasks.TaskScheduler>().AsCreatedWith<IScheduler>(x => x.AsTaskScheduler()).AsSingleton(lifetime);
      Builder.Treat<DbDriverManager>().AsIs().AsSingleton(lifetime);     
      Builder.Treat<BackendLogsCollector>().AsIs().AsSingleton(lifetime);
      // ILogsCollector is mapped to the BackendLogsCollector registration, so both types resolve
      // to the same singleton.
      Builder.Treat<ILogsCollector>().As<BackendLogsCollector>();
      // The entry point receives this scope itself as its DpaBackendShellScope argument.
      Builder.Treat<BackendEntryPoint>().AsIs().UsingArguments(ForParameter.OfType<DpaBackendShellScope>().UseValue(this)).AsSingleton(lifetime);
    }

    public void BuildAndRun()
    {
      // The launcher, logs collector and entry point are built before launching, so they exist
      // when the application starts on the scheduler.
      var l = Builder.Build<OffscreenApplicationLauncher<DpaBackendModel, DpaRiderModel>>();
      Builder.Build<BackendLogsCollector>();
      Builder.Build<BackendEntryPoint>();

      var scheduler = Builder.Build<IScheduler>();

      l.Launch(scheduler, true);

      var factories = new ConcurrentDictionary<Type, Func<Type, object>>();

      var currentApplication = Avalonia.Application.Current;

      // A null Current stays null after the cast, and the null-conditional call below then skips
      // setting up the resolver.
      var avaloniaApp = (AvaloniaApplication) currentApplication;

      // For each requested type, the resolver caches a delegate that finds the public static
      // one-parameter Build method on BuilderExtension, closes it over that type and invokes it
      // with this Builder. A request for MonitoringVm, for example, becomes
      // Builder.Build<MonitoringVm>().
      avaloniaApp?.SetServiceResolver(
        x =>
          factories.GetOrAdd(x,
              t => new Func<Type, object>(
                y => typeof(BuilderExtension).GetMethods(BindingFlags.Public | BindingFlags.Static)
                  .Single(m => m.Name == "Build" && m.GetParameters().Length == 1)
                  .MakeGenericMethod(t)
                  .Invoke(null, new object[] {Builder})))
            .Invoke(x));

      // The dispatcher is run last, once the application is launched and the resolver is
      // connected.
      Builder.Build<DispatcherRunner>().Run();
    }

    /// <summary>
    /// Keeps the Lifetime it is given. It reports every action as executable, and its execute and
    /// menu methods do nothing.
    /// </summary>
    private class StubActionRunner : IAvaloniaActionRunner
    {
      private readonly Lifetime myLifetime;

      public StubActionRunner(Lifetime lifetime)
      {
        myLifetime = lifetime;
      }

      public Lifetime Lifetime => myLifetime;
      public IActionBarManager ActionBarManager { get; }

      public IActionDefWithId GetActionDef(PlatformActionId actionId)
      {
        throw new NotImplementedException();
      }

      public T TryGetData<T>(DataConstant<T> dataConstant, Avalonia.Controls.Control uiElement) where T : class
      {
        throw new NotImplementedException();
      }

      public EvaluatedAction GetEvaluatedAction(PlatformActionId actionType, Avalonia.Controls.Control uiElement)
      {
        throw new NotImplementedException();
      }

      /// <summary>
      /// Returns true for any action id and element, so callers never see an action as disabled.
      /// </summary>
      public bool CanExecuteAction(PlatformActionId actionType, Avalonia.Controls.Control uiElement)
      {
        return true;
      }

      public void TryExecuteAction(PlatformActionId actionType, Avalonia.Controls.Control uiElement)
      {
      }

      public void ShowDropDownMenu(PlatformActionId menuType, Avalonia.Controls.Control element)
      {
      }

      public void ShowContextMenu(PlatformActionId menuType, Avalonia.Controls.Control element, Avalonia.Point openingPosition)
      {
      }
    }
  }
}
