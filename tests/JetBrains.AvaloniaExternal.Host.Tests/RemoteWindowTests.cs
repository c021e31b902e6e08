/*
 * Starts three socket protocol servers in the test, binds the window-management and startup models
 * on them, and launches the offscreen application against their ports. Once the startup model
 * reports the window, the test binds the input and render models using the links in that report,
 * then sends shown and resize messages. It waits for framebuffer setup and the first frame, checks
 * the pixels in shared memory, acknowledges the frame, and sends a click and a key. Waits poll
 * blocking collections while forcing render ticks on the UI thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Threading;
using JetBrains.Application.Threading;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.AvaloniaExternal.Host.Startup;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Model;
using JetBrains.UI.Avalonia.OldTheming;
using JetBrains.Util.Logging;
using MouseButton = JetBrains.Rider.Model.MouseButton;

namespace JetBrains.AvaloniaExternal.Host.Tests;

/// <summary>
/// Plays the IDE frontend and backend for a UI host process run in this process on Avalonia's headless platform
/// with Skia: the window is announced, rendered into shared memory, and takes a click and a key.
/// </summary>
public class RemoteWindowTests
{
  /// <summary>
  /// Loads nothing, so the launcher needs no theme resources.
  /// </summary>
  private sealed class ThemeLoader : IThemeLoader
  {
    public IViewableProperty<SupportedThemes> ThemeSelected { get; } = new ViewableProperty<SupportedThemes>();
    public void LoadTheme(SupportedThemes theme) { }
  }

  /// <summary>
  /// The only main view is one tool window holding the content the test builds.
  /// </summary>
  private sealed class Launcher(Lifetime lifetime, ExternalProcessArguments args, ExternalProcessAvaloniaArguments avaloniaArgs, Func<Lifetime, Control> content)
    : OffscreenApplicationLauncherWithRenderer<ExternalActionBackendModel, ExternalActionBackendModel>(
      lifetime, new ThemeLoader(), null, () => { }, args, avaloniaArgs, false, null)
  {
    protected override IEnumerable<MainToolWindowControl> CreateMainViews(Lifetime lifetime)
    {
      yield return new MainToolWindowControl("Test", null, lifetime) { Content = content(lifetime) };
    }
  }

  /// <summary>
  /// Adds the simple theme so that standard controls such as Button have styles.
  /// </summary>
  private sealed class App : Avalonia.Application
  {
    public override void Initialize() => Styles.Add(new Avalonia.Themes.Simple.SimpleTheme());
  }

  /// <summary>
  /// Each server gets its own scheduler thread; the port its socket wire listens on is returned for
  /// the launcher's arguments.
  /// </summary>
  private static (IProtocol, int) Server(Lifetime lifetime, string name)
  {
    var scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, name);
    var wire = new SocketWire.Server(lifetime, scheduler, null, name);
    return (new Protocol(name, new Serializers(), new Identities(IdKind.Server), scheduler, wire, lifetime), wire.Port);
  }

  /// <summary>
  /// Sets Avalonia up on a background thread and runs the dispatcher loop there, making that thread
  /// the UI thread. The caller waits for setup to finish before anything posts to the dispatcher.
  /// </summary>
  private static void StartAvalonia()
  {
    var started = new ManualResetEventSlim();
    new Thread(() =>
    {
      // UseHeadlessDrawing set to false keeps Skia rendering on, so real pixels reach the frames.
      AppBuilder.Configure<App>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false }).SetupWithoutStarting();
      started.Set();
      Dispatcher.UIThread.MainLoop(CancellationToken.None);
    }) { IsBackground = true }.Start();
    started.Wait();
  }

  /// <summary>
  /// Polls for up to 20 seconds. Each round posts a forced render timer tick and then waits up to
  /// 50 ms for an item; items that fail the match are dropped.
  /// </summary>
  private static T Wait<T>(BlockingCollection<T> items, Func<T, bool> match)
  {
    var until = DateTime.UtcNow.AddSeconds(20);
    while (DateTime.UtcNow < until)
    {
      Dispatcher.UIThread.Post(() => AvaloniaHeadlessPlatform.ForceRenderTimerTick());
      if (items.TryTake(out var item, 50) && match(item)) return item;
    }
    throw new TimeoutException();
  }

  [Fact]
  public void WindowIsAnnouncedRenderedAndTakesInput()
  {
    using var lifetimeDef = new LifetimeDefinition();
    var lifetime = lifetimeDef.Lifetime;
    // The test plays three endpoints: the backend, the IDE and the render side.
    var (backend, backendPort) = Server(lifetime, "backend");
    var (rider, riderPort) = Server(lifetime, "rider");
    var (render, renderPort) = Server(lifetime, "render");
    var avaloniaArgs = new ExternalProcessAvaloniaArguments
    {
      RenderProtocolPort = renderPort, WindowManagementModelLink = "WindowManagementModel",
      ProcessStartupWindowsProtocolLink = "ExternalProcessStartupWindowsModel"
    };
    var logger = Logger.GetLogger("frontend");
    // Bound on the IDE protocol under the link named in the Avalonia arguments.
    new WindowManagementModel().BindProtocolModel(rider, avaloniaArgs.WindowManagementModelLink, lifetime, logger);
    var startup = new ExternalProcessStartupWindowsModel();
    startup.BindProtocolModel(backend, avaloniaArgs.ProcessStartupWindowsProtocolLink, lifetime, logger);
    var windows = new BlockingCollection<StartupWindows[]>();
    // Each announced set of startup windows is queued for Wait.
    startup.Widows.Advise(lifetime, windows.Add);

    var clicks = new BlockingCollection<string>();
    var keys = new BlockingCollection<Key>();
    StartAvalonia();
    // Launched only after the servers listen and the models are bound, so the host's connections
    // and announcements have a listener.
    new Launcher(lifetime, new ExternalProcessArguments { BackendPort = backendPort, RiderPort = riderPort }, avaloniaArgs, _ =>
    {
      var button = new Button { Content = "Profile", Width = 100, Height = 40, Command = new RunCommand(() => clicks.Add("run")) };
      button.KeyDown += (_, e) => keys.Add(e.Key);
      return new StackPanel { Children = { button } };
    }).Launch();

    // Exactly one window is expected; its links say where to bind the input and render models.
    var window = Wait(windows, _ => true).Single();
    var input = new ExternalAppInputModel();
    input.BindProtocolModel(rider, window.InputProtocolLink, lifetime, logger);
    var server = new ExternalAppServerModel();
    server.BindProtocolModel(render, window.ServerProtocolLink, lifetime, logger);
    var messages = new BlockingCollection<BaseServerMessage>();
    server.ServerMessage.Advise(lifetime, messages.Add);
    var resolution = new Resolution(200, 100, 200, 100, 1.0);
    // Shown, then resized to 200 by 100 at scale 1.0.
    input.ClientMessage.Fire(new WindowShown(resolution));
    input.ClientMessage.Fire(new ResizeWindowMessage(resolution));

    // Two frame names are expected, one per slot of the storage.
    var init = (InitFramebufferMessage)Wait(messages, m => m is InitFramebufferMessage);
    Assert.Equal((200, 100, 2), (init.FramebufferWidth, init.FramebufferHeight, init.FrameNames.Count));
    var frame = (NewFrameMessage)Wait(messages, m => m is NewFrameMessage);
    Assert.Equal((window.Id, 200, 100), (frame.WindowId, frame.RenderWidth, frame.RenderHeight));
    // 200 × 100 × 4 = 80,000 bytes at four bytes per pixel; any non-zero byte shows that something
    // was drawn.
    var pixels = File.ReadAllBytes("/dev/shm" + init.FrameNames[0]);
    Assert.Equal(200 * 100 * 4, pixels.Length);
    Assert.Contains(pixels, b => b != 0);
    // Acknowledges the frame so its slot is free again.
    server.FrameReceivedSignal.Fire(JetBrains.Core.Unit.Instance);

    var none = new List<InputModifiers>();
    // A press and release at (50, 20) land on the button, which runs its command.
    input.InputMessage.Fire(new PointerPressedEventMessage(MouseButton.Left, 50, 20, none));
    input.InputMessage.Fire(new PointerReleasedEventMessage(MouseButton.Left, 50, 20, none));
    Assert.Equal("run", Wait(clicks, _ => true));
    // The key travels as its integer value and arrives at the button's KeyDown handler as Key.A.
    input.InputMessage.Fire(new KeyEventMessage((int)Key.A, true, none));
    Assert.Equal(Key.A, Wait(keys, _ => true));
    // The frames live under /dev/shm, so they are removed here.
    foreach (var name in init.FrameNames) File.Delete("/dev/shm" + name);
  }

  /// <summary>
  /// Can always execute and never raises change notifications.
  /// </summary>
  private sealed class RunCommand(Action action) : System.Windows.Input.ICommand
  {
    public bool CanExecute(object parameter) => true;
    public void Execute(object parameter) => action();
    public event EventHandler CanExecuteChanged { add { } remove { } }
  }
}
