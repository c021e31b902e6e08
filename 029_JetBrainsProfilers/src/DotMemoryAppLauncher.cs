/*
 * Hosts the dotMemory UI as an offscreen application connected to Rider, joining the protocol
 * models to a shared component scope. ConfigureBackendModel and ConfigureRiderModels receive the
 * live protocol models and register each one in the global scope before creating anything that
 * resolves from it. They then connect protocol events to work on the Avalonia UI thread. A backend
 * profiling request arrives as a config file path and becomes a WorkspaceOrigin pushed to the
 * workspace data controller. CreateMainViews builds one view model shared by the two tool-window
 * views it yields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Avalonia;
using Avalonia.Threading;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.AvaloniaExternal.Core.Startup;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.AvaloniaExternal.Host.Startup;
using JetBrains.Application.Threading;
using JetBrains.DotMemory.Rider.GUI;
using JetBrains.DotMemory.Rider.GUI.ViewModels;
using JetBrains.DotMemory.Rider.GUI.Views.Home;
using JetBrains.dotMemory.Assembler;
using JetBrains.dotMemory.Avalonia.GUI.Common;
using JetBrains.dotMemory.Avalonia.GUI.Common.Services;
using JetBrains.dotMemory.Core;
using JetBrains.dotMemory.Model;
using JetBrains.dotMemory.Presentation.Standalone.ProfilingSession.Workspace;
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Home.GUI.Avalonia.Services;
using JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;
using JetBrains.Profiler.IdeDetection;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.BackgroundTask;
using JetBrains.Rider.Model.Dialog;
using JetBrains.Rider.Model.MessageBox;
using JetBrains.Rider.Model.Notifications;
using JetBrains.UI.Avalonia.Actions;
using JetBrains.UI.Avalonia.OldTheming;
using JetBrains.Util;
using JetBrains.dotMemory.Presentation;

namespace JetBrains.Profilers;

[UsedImplicitly]
public class DotMemoryAppLauncher:OffscreenApplicationLauncherWithRenderer<DotMemoryBackendModel, DotMemoryRiderModel>
{
  /// <summary>
  /// Component container shared by every configuration step; later Create calls resolve whatever
  /// has been registered in its builder.
  /// </summary>
  private readonly StandaloneGlobalScope myGlobalScope;
  private readonly JetBrains.IDE.UI.IIconHost myIconHost;
  private readonly HostProcess myHostProcess;
  /// <summary>
  /// Null globalScope or iconHost throws at once; hostProcess is stored unchecked and only passed
  /// on when the Rider models are initialised.
  /// </summary>
  public DotMemoryAppLauncher(Lifetime lifetime, [NotNull] StandaloneGlobalScope globalScope,
    [NotNull] IThemeLoader themeLoader, ExternalProcessArguments processArguments,
    ExternalProcessAvaloniaArguments processAvaloniaArguments, [NotNull] IThreading threading,
    [NotNull] Action terminationCleanup, [NotNull] JetBrains.IDE.UI.IIconHost iconHost, HostProcess hostProcess, bool isInternal) :
    base(lifetime, themeLoader, threading, terminationCleanup, processArguments, processAvaloniaArguments, isInternal, null)
  {
    myGlobalScope = globalScope ?? throw new ArgumentNullException(nameof(globalScope));
    myIconHost = iconHost ?? throw new ArgumentNullException(nameof(iconHost));
    myHostProcess = hostProcess;

  }
  protected override void ConfigureBackendModel(DotMemoryBackendModel backendAppModel, Lifetime lifetime)
  {
    DotMemoryProtocolModel.InitializeBackend(backendAppModel, lifetime);
    // Registers this model instance so that components created from the scope afterwards resolve
    // it instead of constructing their own.
    myGlobalScope.Builder.Treat<DotMemoryBackendModel>().AsCreatedWith(() => backendAppModel);

    var hostManager = myGlobalScope.Create<JetBrains.Profiler.IHostManager>();
    var profileNotifier = myGlobalScope.Create<IDataController<WithCatch<WorkspaceOrigin>>>();
    // Each value on Profile is a path to an XML profile configuration, which is loaded and parsed
    // inside this callback; only the finished WorkspaceOrigin is handed to the UI thread.
    backendAppModel.Profile.Advise(lifetime, cfgPath =>
    {
      var doc = new XmlDocument();
      doc.Load(cfgPath);
      var profileConfiguration = new ProfileConfiguration();
      profileConfiguration.ReadFromXml(hostManager, doc.DocumentElement!);

      // The notifier's value is set on the Avalonia UI thread; WithCatch pairs the origin with a
      // handler that sends any exception to the logger.
      Dispatcher.UIThread.Post(() =>
      {
        var profilingConfig = new WorkspaceOrigin(profileConfiguration);
        profileNotifier.Value = new WithCatch<WorkspaceOrigin>(profilingConfig, exception => Logger.LogException(exception));
      });
    });
  }

  protected override void ConfigureRiderModels(DotMemoryRiderModel riderAppModel,
    DialogModel dialogModel, NotificationsModel notificationsModel, MessageBoxModel messageBoxModel,
    BackgroundTasksModel backgroundTasksModel, Lifetime lifetime)
  {
    // Publishes the Rider connection lifetime before any registration or creation below.
    ProcessLifetime.Value = lifetime;

    DotMemoryProtocolModel.InitializeRider(riderAppModel, dialogModel, notificationsModel, myHostProcess, lifetime);
    myGlobalScope.Builder.Treat<DotMemoryRiderModel>().AsCreatedWith(() => riderAppModel);
    myGlobalScope.Builder.Treat<DialogModel>().AsCreatedWith(() => dialogModel);
    myGlobalScope.Builder.Treat<NotificationsModel>().AsCreatedWith(() => notificationsModel);
    myGlobalScope.Builder.Treat<MessageBoxModel>().AsCreatedWith(() => messageBoxModel);
    myGlobalScope.Builder.Treat<BackgroundTasksModel>().AsCreatedWith(() => backgroundTasksModel);
    myGlobalScope.Builder.Treat<JetBrains.IDE.UI.IIconHost>().AsCreatedWith(() => myIconHost);

    // The static UI services are filled in only after the model registrations above, so creating
    // them from the scope can draw on those models.
    StaticUiElements.IsInRider = true;
    StaticUiElements.ActionRunner = myGlobalScope.Create<IAvaloniaActionRunner>();
    StaticUiElements.ThemeLoader = myGlobalScope.Create<IThemeLoader>();
    // The mapping to RiderDialog must precede the Create on the next line, otherwise the dialog
    // service would not resolve to this implementation.
    myGlobalScope.Builder.Treat<IDialogService>().AsCreated<Components.RiderDialog>();
    StaticUiElements.DialogService = myGlobalScope.Create<IDialogService>();

    var openedWorkspaces = myGlobalScope.Create<CurrentDmInstanceOpenedWorkspaces>();
    // Lets Rider ask whether a workspace tab may close; the check runs on the UI thread while this
    // handler waits for its answer.
    riderAppModel.CanCloseWorkspace.Set((_, workspacePath) =>
    {
      var tcs = new TaskCompletionSource<bool>();
      Dispatcher.UIThread.Post(() =>
      {
        var workspacePathParsed = FileSystemPath.TryParse(workspacePath);
        // An empty path, or a path with no workspace open in this instance, gives true. For a
        // workspace that is open, the answer is whatever CanSafelyCloseSingleTab reports.
        if (workspacePathParsed == FileSystemPath.Empty
          || !openedWorkspaces.TryGetWorkspace(workspacePathParsed, out var workspace)
          || workspace.CanSafelyCloseSingleTab()
        )
        {
          tcs.SetResult(true);
        }
        else
        {
          tcs.SetResult(false);
        }
      });
      // Blocks the calling thread until the posted check has set the result.
      return tcs.Task.Result;
    });

  }

  /// <summary>
  /// Because this is an iterator, nothing runs until the caller enumerates it. Global XAML
  /// resources are published first, then one MainRiderViewModel is passed to both views.
  /// </summary>
  protected override IEnumerable<MainToolWindowControl> CreateMainViews(Lifetime lifetime)
  {
    var appBrowserFactory = myGlobalScope.Create<IAppBrowserScopeFactory>();
    appBrowserFactory.Create<PublishGlobalXamlResources>();
    var mainRiderViewModel = appBrowserFactory.Create<MainRiderViewModel>();
    yield return new RunningProcessesRiderView(mainRiderViewModel);
    yield return new RecentWorkspacesRiderView(mainRiderViewModel);
  }
}
