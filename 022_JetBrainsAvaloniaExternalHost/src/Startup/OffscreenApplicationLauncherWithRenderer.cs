/*
 * Extends the offscreen launcher with rendering and window setup. When the Rider protocol comes
 * up, it creates a render protocol on its own scheduler and a window management model. It then
 * sets up the Avalonia clipboard and resources, binds the model and hands both protocols to the
 * window binder. It also maps theme changes from the model onto the theme loader and attaches a
 * behavior that loads the chosen theme into the application. When the backend protocol comes up,
 * it binds a startup-windows model and announces the main views that subclasses create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.AvaloniaExternal.Core.Startup;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.AvaloniaExternal.Host.Extensions;
using JetBrains.AvaloniaExternal.Host.Theming;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Model;
using JetBrains.UI.Avalonia.OldTheming;

namespace JetBrains.AvaloniaExternal.Host.Startup
{
  public abstract class OffscreenApplicationLauncherWithRenderer<TBackendAppModel, TRiderAppModel>
    : OffscreenApplicationLauncher<TBackendAppModel, TRiderAppModel>
    where TBackendAppModel : RdExtBase, new()
    where TRiderAppModel : RdExtBase, new()
  {
    [NotNull]
    private readonly IThemeLoader myThemeLoader;

    [NotNull]
    private readonly ExternalProcessAvaloniaArguments myProcessAvaloniaArguments;

    /// <summary>
    /// Called once from InitBackendProtocolEntities; each returned control supplies its id and the
    /// two protocol links announced for it.
    /// </summary>
    [NotNull]
    protected abstract IEnumerable<MainToolWindowControl> CreateMainViews(Lifetime lifetime);

    protected OffscreenApplicationLauncherWithRenderer(
      Lifetime lifetime,
      [NotNull] IThemeLoader themeLoader,
      [NotNull] IThreading threading,
      [NotNull] Action terminationCleanup,
      [NotNull] ExternalProcessArguments processArgs,
      [NotNull] ExternalProcessAvaloniaArguments processAvaloniaArguments,
      bool isInternal,
      [CanBeNull] IRootProvider<TBackendAppModel, TRiderAppModel> rootProvider)
      : base(lifetime, terminationCleanup, threading, processArgs, isInternal, rootProvider)
    {
      myThemeLoader = themeLoader ?? throw new ArgumentNullException(nameof(themeLoader));
      myProcessAvaloniaArguments =
        processAvaloniaArguments ?? throw new ArgumentNullException(nameof(processAvaloniaArguments));
    }


    protected override void InitRiderProtocolEntities(Lifetime processLifetime, IProtocol riderProtocol,
      ISignal<Unit> initFinished, ISignal<Unit> processTerminated)
    {
      base.InitRiderProtocolEntities(processLifetime, riderProtocol, initFinished, processTerminated);

      // Nested in Eternal rather than in processLifetime, so the binder lives until
      // processTerminated fires and not merely until the process lifetime ends.
      var windowToProtocolBinderLifetimeDef = Lifetime.Define(Lifetime.Eternal);

      var serverScheduler = CreateScheduler(processLifetime, "RemoteServerScheduler");
      // The port comes from the Avalonia process arguments, and the protocol runs on the dedicated
      // scheduler created above.
      var renderProtocol = CreateProtocol("Render Protocol", myProcessAvaloniaArguments.RenderProtocolPort,
        serverScheduler, processLifetime, GetRiderSerializers());

      var windowManagementModel = new WindowManagementModel();
      // This runs before the model is bound, so the clipboard already holds the model by the time
      // it is connected to the Rider protocol.
      var application = InitializeAvaloniaMachinery(windowManagementModel);

      windowManagementModel.BindProtocolModel(riderProtocol, myProcessAvaloniaArguments.WindowManagementModelLink,
        processLifetime, Logger);

      processTerminated.Advise(processLifetime, () => { windowToProtocolBinderLifetimeDef.Terminate(); });

      WindowToProtocolBinder.Initialize(AppName, riderProtocol, renderProtocol, windowManagementModel,
        serverScheduler, windowToProtocolBinderLifetimeDef.Lifetime, Logger, IsInternal);


      // The handler runs on the UI thread, and each ExternalAppTheme maps to the SupportedThemes
      // member of the same name; any other value throws NotSupportedException inside the handler.
      windowManagementModel.CurrentTheme.AdviseOnUiThread(processLifetime, newTheme =>
      {
        var switchTo = newTheme switch
        {
          ExternalAppTheme.Unit => SupportedThemes.Unit,
          ExternalAppTheme.Dark => SupportedThemes.Dark,
          ExternalAppTheme.Light => SupportedThemes.Light,
          ExternalAppTheme.Classic => SupportedThemes.Classic,
          ExternalAppTheme.HighContrast => SupportedThemes.HighContrast,
          ExternalAppTheme.HighContrastWhite => SupportedThemes.HighContrastWhite,
          _ => throw new NotSupportedException("Not supported theme: " + newTheme)
        };

        // Setting this value notifies the HandleThemeChangesBehavior attached below, which loads
        // the selected theme.
        myThemeLoader.ThemeSelected.Value = switchTo;
      });

      // The behavior's subscription is its own and is not tied to processLifetime.
      var handleThemeChangesBehavior = new HandleThemeChangesBehavior(myThemeLoader);
      handleThemeChangesBehavior.Attach(application);
    }

    protected override void InitBackendProtocolEntities(Lifetime processLifetime, IProtocol backendProtocol,
      ISignal<Unit> initFinished, ISignal<Unit> processTerminated)
    {
      base.InitBackendProtocolEntities(processLifetime, backendProtocol, initFinished, processTerminated);

      var processStartupWindows = new ExternalProcessStartupWindowsModel();

      // The model is bound before the signal fires, so the windows are sent over the backend
      // protocol.
      processStartupWindows.BindProtocolModel(backendProtocol, myProcessAvaloniaArguments.ProcessStartupWindowsProtocolLink, processLifetime, Logger);

      // Select is lazy, so the main views are created only when ToArray runs on the next line, and
      // the whole set is sent in a single signal.
      var startupWindows = CreateMainViews(processLifetime).Select(view => new StartupWindows(view.Id, view.InputProtocolLink, view.ServerProtocolLink));
      processStartupWindows.Widows.Fire(startupWindows.ToArray());
    }

    // Creates clipboard machinery, providing service for IClipboard to singleton resolver/locator
    [NotNull]
    protected virtual Avalonia.Application InitializeAvaloniaMachinery(WindowManagementModel model)
    {
      var clipboard = ClipboardFactory.Create(model);

      // The clipboard is registered as a constant, so every later IClipboard lookup through the
      // locator returns this same object.
      AvaloniaLocator.CurrentMutable.Bind<Avalonia.Input.Platform.IClipboard>().ToConstant(clipboard);
      // When no application exists yet, the resource is not added and the method returns null.
      Avalonia.Application.Current?.Resources.Add("ThemeLoader", myThemeLoader);

      return Avalonia.Application.Current;
    }
  }
}
