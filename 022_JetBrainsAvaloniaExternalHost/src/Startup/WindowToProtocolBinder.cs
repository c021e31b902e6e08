using System;
using System.Threading;
using Avalonia;
using Avalonia.Controls.Embedding;
using Avalonia.Layout;
using Avalonia.Threading;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.AvaloniaExternal.Host.RemoteSurface;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;
using IProtocol = JetBrains.Rd.IProtocol;
using IScheduler = JetBrains.Collections.Viewable.IScheduler;

namespace JetBrains.AvaloniaExternal.Host.Startup
{
  /// <summary>
  /// Encapsulates the logic for binding individual UI elements to remote protocol instances.
  /// </summary>
  internal sealed partial class WindowToProtocolBinder
  {
    /// <summary>
    /// Singleton instance of this class.
    /// </summary>
    private static WindowToProtocolBinder _instance;

    private readonly ILogger myLogger;
    private readonly string myAppName;
    private readonly IProtocol myRiderProtocol;
    private readonly IProtocol myRenderProtocol;
    private readonly WindowManagementModel myWindowMgmtModel;
    private readonly IScheduler myServerScheduler;
    private readonly IFrameFactory myFrameFactory;
    private readonly Lifetime myLifetime;
    private readonly bool myIsInternal;

    private readonly FrameBufferStorage myToolWindowFrameBufferStorage;

    /// <summary>
    /// Gets the instance of WindowToProtocolBinder
    /// </summary>
    public static WindowToProtocolBinder Instance
    {
      // Access before Initialize throws instead of returning null.
      get
      {
        if (_instance == null)
        {
          throw new InvalidOperationException("WindowToProtocolBinder instance has not been yet initialized");
        }

        return _instance;
      }
    }

    private WindowToProtocolBinder(
      [NotNull] string appName,
      [NotNull] IProtocol riderProtocol,
      [NotNull] IProtocol renderProtocol,
      [NotNull] WindowManagementModel windowMgmtModel,
      [NotNull] IScheduler serverScheduler,
      [NotNull] IFrameFactory frameFactory,
      Lifetime lifetime,
      [NotNull] ILogger logger,
      bool isInternal)
    {
      // Blank or whitespace names are rejected as well as null, because the name prefixes every
      // frame buffer storage name.
      if (string.IsNullOrWhiteSpace(appName))
        throw new ArgumentNullException(nameof(appName));
      myLogger = logger ?? throw new ArgumentNullException(nameof(logger));
      myAppName = appName;
      myRiderProtocol = riderProtocol ?? throw new ArgumentNullException(nameof(riderProtocol));
      myRenderProtocol = renderProtocol ?? throw new ArgumentNullException(nameof(renderProtocol));
      myWindowMgmtModel = windowMgmtModel ?? throw new ArgumentNullException(nameof(windowMgmtModel));
      myServerScheduler = serverScheduler ?? throw new ArgumentNullException(nameof(serverScheduler));
      myFrameFactory = frameFactory ?? throw new ArgumentNullException(nameof(frameFactory));
      myLifetime = lifetime;
      myIsInternal = isInternal;
      
      // One storage shared by all tool windows of this binder, named from the app name.
      myToolWindowFrameBufferStorage = new FrameBufferStorage(2, appName + "_ToolWindow", frameFactory);
      // Only the binder's lifetime disposes the shared tool window storage; closing a tool window
      // merely releases its owner.
      myLifetime.OnTermination(() => { myToolWindowFrameBufferStorage.Dispose(); });
    }
    
    
    /// <summary>
    /// Initializes the singleton instance of WindowToProtocolBinder. Must be called from UI thread.
    /// </summary>
    /// <param name="appName">The name of the application.</param>
    /// <param name="riderProtocol">The instance of <see cref="IProtocol"/> protocol's model provider.</param>
    /// <param name="renderProtocol">The instance of <see cref="IProtocol"/> representing render protocol.</param>
    /// <param name="windowMgmtModel">The window management model.</param>
    /// <param name="serverScheduler">The scheduler to use for invoking events on ReactiveProperty.</param>
    /// <param name="lifetime">The lifetime of the binder</param>
    /// <param name="logger">The logger instance to use inside the binder.</param>
    /// <param name="isInternal">Whether the logger instance should perform internal logging.</param>
    internal static void Initialize(
      [NotNull] string appName,
      [NotNull] IProtocol riderProtocol,
      [NotNull] IProtocol renderProtocol,
      [NotNull] WindowManagementModel windowMgmtModel,
      [NotNull] IScheduler serverScheduler,
      Lifetime lifetime,
      ILogger logger,
      bool isInternal)
    {
      // A second call replaces the singleton; the earlier binder's shared storage is freed only
      // when its own lifetime ends.
      _instance = new WindowToProtocolBinder(
        appName,
        riderProtocol,
        renderProtocol,
        windowMgmtModel,
        serverScheduler,
        PlatformSpecificFramebufferFactory.Create(appName),
        lifetime,
        logger,
        isInternal);
    }

    /// <summary>
    /// Binds the main utility tool window view to the protocols. This method must be called from the UI thread.
    /// </summary>
    /// <param name="control">The root control of the surface being bound.</param>
    /// <returns>The input and server protocol models of the bound window</returns>
    internal (ExternalAppInputModel inputModel, ExternalAppServerModel serverModel) 
      BindMainToolWindowViewToRemoteInput([NotNull] MainToolWindowControl control)
    {
      (ExternalAppInputModel windowInputModel, ExternalAppServerModel windowServerModel) =
        BindControlInternal(control, control.WindowTitle, myToolWindowFrameBufferStorage);

      // Set after binding so the state lands on the model already attached to the surface.
      windowInputModel.WindowState.Value = CreateWindowStateModel(control.WindowTitle, control.IconPath);

      return (windowInputModel, windowServerModel);
    }
    
    /// <summary>
    /// Creates new unique instance of a remote window and binds it to the protocols. This method must be called from the UI thread.
    /// </summary>
    /// <param name="control">The root control of the surface being bound.</param>
    /// <param name="sendInitialResolution">Whether the surface should send an initial resolution along with window opening message.</param>
    /// <returns>The window state model of the bound window</returns>
    internal RiderWindowState CreateNewRemoteWindow([NotNull] RemoteWindowControl control, bool sendInitialResolution)
    {
      // Tool windows reuse the shared storage; any other window gets its own, e.g. app "Host" and
      // title "Find" give "Host_Find_" plus the window type name.
      FrameBufferStorage frameBufferStorage = control.WindowType == WindowType.ToolWindow
        ? myToolWindowFrameBufferStorage
        : new FrameBufferStorage(
          2,
          $"{myAppName}_{control.WindowTitle}_{control.WindowType}",
          myFrameFactory);

      (ExternalAppInputModel windowInputModel, ExternalAppServerModel windowServerModel) =
        BindControlInternal(control, control.WindowTitle, frameBufferStorage);

      var inputModelId = windowInputModel.Location.LocalName;
      var serverModelId = windowServerModel.Location.LocalName;
      var windowTitle = control.WindowTitle;
      var windowIcon = control.IconPath;
      // Left at its default when no initial resolution is requested.
      var initialResolution = default(InitialResolution);
      if (sendInitialResolution)
      {
        // Measuring against infinity yields the control's natural size; the cast truncates it, so
        // 320.7 × 200.4 becomes 320 × 200.
        control.Measure(Avalonia.Size.Infinity);
        initialResolution = new InitialResolution((int) control.DesiredSize.Width, (int) control.DesiredSize.Height);
      }

      var createWindowMetaInfo = new NewWindowMetaInfo(
        control.Id,
        windowTitle,
        windowIcon,
        control.Closeable,
        control.FocusImmediately,
        inputModelId,
        serverModelId,
        control.WindowType,
        control.UserData,
        initialResolution);
      
      // The client gets the input and server model names so it can attach to the models bound
      // above.
      myWindowMgmtModel.CreateNewWindow.Fire(createWindowMetaInfo);
      
      RiderWindowState windowState = CreateWindowStateModel(windowTitle, windowIcon);
      windowInputModel.WindowState.Value = windowState;
      return windowState;
    }

    private RiderWindowState CreateWindowStateModel(string initialTitle, string initialIconPath)
    {
      return new RiderWindowState
      {
        WindowTitle = {Value = initialTitle},
        WindowIcon = {Value = initialIconPath}
      };
    }

    /// <summary>
    /// Binds the incoming events from client side to the given surface.
    /// </summary>
    /// <param name="inputModel">The input protocol instance representing UI side of RD protocol.</param>
    /// <param name="serverModel">The server protocol instance representing server side of RD protocol.</param>
    /// <param name="controlRoot">The root control of the surface being bound.</param>
    /// <param name="windowSurface">The dispatcher surface.</param>
    /// <param name="frameBufferStorage">The underlying storage for framebuffers</param>
    /// <param name="windowType">The type of the window.</param>
    /// <param name="windowLifetimeDef">The lifetime of the window.</param>
    /// <param name="subscription">Lifetime of the subscription to be destroyed upon termination of the incoming context.</param>
    private void SubscribeOnInputEvents([NotNull] ExternalAppInputModel inputModel,
                                        [NotNull] ExternalAppServerModel serverModel,
                                        [NotNull] RiderControlRoot controlRoot,
                                        [NotNull] RemoteWindowSurface windowSurface,
                                        [NotNull] FrameBufferStorage frameBufferStorage,
                                        WindowType windowType,
                                        LifetimeDefinition windowLifetimeDef,
                                        LifetimeDefinition subscription)
    {
      // Receives client messages
      inputModel.ClientMessage.Advise(
        windowLifetimeDef.Lifetime,
        msg =>
        {
          HandleClientMessage(msg, controlRoot, windowSurface, frameBufferStorage, windowType, windowLifetimeDef,
            subscription);
        });


      // Receives input messages
      inputModel.InputMessage.Advise(
        windowLifetimeDef.Lifetime,
        msg => { HandleInputMessage(msg, windowSurface, myLogger, myIsInternal); });

      // Receives frame received signal from client and notifies windowSurface that frame has been presented.
      serverModel.FrameReceivedSignal.Advise(
        windowLifetimeDef.Lifetime,
        _ => { windowSurface.FrameReceived(); });
    }

    private static void HandleInputMessage(BaseInputMessage msg, RemoteWindowSurface windowSurface, ILogger logger, bool isInternal)
    {
      if (msg is PointerMovedEventMessage newMotion)
      {
        // Pointer moves are coalesced: a dispatch is posted only when the stored move was null.
        // While it is non-null, later moves only replace it.
        if (Interlocked.Exchange(ref windowSurface.LastPointerMovement, newMotion) == null)
        {
          Invoke(DispatcherPriority.Default);
        }
      }
      else
        Invoke(DispatcherPriority.Default);

      void Invoke(DispatcherPriority priority)
      {
        InvokeInUiThread(() =>
        {
          // Input can still arrive after the surface is disposed; it is dropped.
          if (windowSurface.IsDisposed)
          {
            if (isInternal)
            {
              logger.Warn("DEBUG DATA: input has been received but window surface is disposed");
            }

            return;
          }

          windowSurface.HandleInputMessage(msg, isInternal);
        }, priority);
      }
    }

    private static void HandleClientMessage(BaseClientMessage msg, RiderControlRoot controlRoot, RemoteWindowSurface windowSurface, FrameBufferStorage frameBufferStorage, WindowType windowType, LifetimeDefinition windowLifetimeDef, LifetimeDefinition subscription)
    {
      switch (msg)
      {
        // Show, hide and resize run at Render priority; other client messages use Normal.
        case WindowShown windowShownMessage:
          InvokeInUiThread(() =>
          {
            if (windowSurface.IsDisposed) return;
            windowSurface.HandleClientMessage(windowShownMessage);
            controlRoot.WindowShown();
          }, DispatcherPriority.Render);
          break;

        case WindowHidden _:
          InvokeInUiThread(() =>
          {
            if (windowSurface.IsDisposed) return;
            controlRoot.WindowHidden();
          }, DispatcherPriority.Render);
          break;

        case CloseWindow _:
          // Not dispatched, so the storage is released or disposed on the calling thread before
          // the UI-side teardown runs.
          CloseWindow(controlRoot, windowType, frameBufferStorage, windowSurface, windowLifetimeDef, subscription, false);
          break;
        
        // A resize also reports the window as shown.
        case ResizeWindowMessage resize:
          InvokeInUiThread(() =>
          {
            if (windowSurface.IsDisposed) return;
            windowSurface.HandleClientMessage(resize);
            controlRoot.WindowShown();
          }, DispatcherPriority.Render);
          break;

        default:
          InvokeInUiThread(() =>
          {
            if (windowSurface.IsDisposed) return;
            windowSurface.HandleClientMessage(msg);
          }, DispatcherPriority.Normal);
          break;
      }
    }

    private static void CloseWindow(EmbeddableControlRoot controlRoot, WindowType windowType, FrameBufferStorage frameBufferStorage, RemoteWindowSurface windowSurface, LifetimeDefinition windowLifetimeDef, LifetimeDefinition subscription, bool processTermination)
    {
      // Only process termination or a non-tool window disposes the storage; a closing tool window
      // just gives up ownership of the shared one.
      if (windowType != WindowType.ToolWindow || processTermination)
      {
        // Dispose FramebufferSurface owned framebuffer
        frameBufferStorage.Dispose();
      }
      else
      {
        // Keep the shared tool window storage, it is reused by later tool windows
        frameBufferStorage.ReleaseOwner(windowSurface);
      }
      InvokeInUiThread(() =>
      {
        // A repeated close does nothing: the window lifetime has already ended or the content was
        // cleared. Process termination skips the lifetime check.
        if ((!windowLifetimeDef.Lifetime.IsAlive && !processTermination) || controlRoot.Content == null)
          return;

        var logger = Logger.GetLogger<WindowToProtocolBinder>();
        try
        {
          // Rendering stops before disposal; content is cleared last so later closes see null.
          controlRoot.StopRendering();
          (controlRoot.Content as ICloseableControl)?.CloseRiderRequest();
          controlRoot.Dispose();
          controlRoot.Content = null;
        }
        catch (Exception e)
        {
          logger.LogException(e);
        }
        finally
        {
          // In finally, so both lifetimes end even if disposal throws; ending the window lifetime
          // removes the Advise handlers.
          subscription.Terminate();
          windowLifetimeDef.Terminate();
        }
      }, DispatcherPriority.Normal);
    }

    /// <summary>
    /// On the UI thread the action runs at once and the priority is ignored; from other threads it
    /// is posted.
    /// </summary>
    private static void InvokeInUiThread(Action action, DispatcherPriority priority)
    {
      if (Dispatcher.UIThread.CheckAccess())
      {
        action.Invoke();
      }
      else
      {
        Dispatcher.UIThread.Post(action, priority);
      }
    }
  }
}
