/*
 * Acts as the Avalonia top-level implementation for one remote window. It turns messages from a
 * remote client into Avalonia input and sends frame, framebuffer and cursor notifications back
 * through ExternalAppServerModel. Client resize messages store a new Resolution under a SpinLock,
 * and the render thread reads it through the Resolution property before calling ResizeFramebuffer
 * and NotifyAboutNewFrame. Outbound messages are built on the caller's thread and fired later on
 * ServerScheduler, bound to the window lifetime. A separate monitor on this guards the one-shot
 * request to save the next frame as a PNG.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Host.Actions;
using JetBrains.AvaloniaExternal.Host.Extensions;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.UI.Avalonia.Actions;
using JetBrains.UI.Avalonia.Actions.Commands;
using JetBrains.UI.Avalonia.Application;
using JetBrains.UI.Avalonia.Input;
using JetBrains.UI.Avalonia.Utils;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface;

public abstract partial class RemoteWindowSurface : DeferredOffscreenTopLevelImplBase
{
  private readonly ILogger myLogger;

  private readonly Guid myWindowId;
  private readonly Lifetime myLifetime;
  /// <summary>
  /// Target folder and one-shot flag for saving a frame; FrameDebugMessage sets them, and
  /// NotifyAboutNewFrame reads and clears them under lock(this).
  /// </summary>
  private string? mySavedFrameFolder = default;
  private bool myShouldSaveFrameOnce = false;
  /// <summary>
  /// SpinLock is a struct, so this field must not be readonly; a readonly field would make Enter
  /// and Exit act on copies.
  /// </summary>
  private SpinLock myLock = new();

  [NotNull] private readonly ExternalAppServerModel myServerModel;
  [NotNull] private readonly FrameBufferStorage myFrameBufferStorage;
  private Resolution myResolution;

  public override IEnumerable<object?> Surfaces
  {
    get
    {
      // The surface itself is the only platform surface offered.
      yield return this;
    }
  }

  public override IMouseDevice MouseDevice { get; } = new MouseDevice();
  public IKeyboardDevice KeyboardDevice { get; }
  public IScheduler ServerScheduler { get; }

  public Resolution Resolution
  {
    get
    {
      // Reads are locked so the render thread never sees myResolution halfway through an update by
      // Resize on another thread.
      var lockTaken = false;
      try
      {
        myLock.Enter(ref lockTaken);
        return myResolution;
      }
      finally
      {
        if (lockTaken) myLock.Exit();
      }
    }
  }

  public RemoteWindowSurface(Guid windowId,
    [NotNull] ExternalAppServerModel serverModel,
    [NotNull] IScheduler serverScheduler,
    [NotNull] FrameBufferStorage framebufferStorage,
    Lifetime windowLifetime)
  {
    myLogger = Logger.GetLogger(GetType());
    myWindowId = windowId;
    myLifetime = windowLifetime;
    myFrameBufferStorage = framebufferStorage ?? throw new ArgumentNullException(nameof(framebufferStorage));
    myServerModel = serverModel ?? throw new ArgumentNullException(nameof(serverModel));
    ServerScheduler = serverScheduler ?? throw new ArgumentNullException(nameof(serverScheduler));
    // Initial 1x1 resolution at scale 1.0 until the client sends a real size.
    myResolution = new Resolution(1, 1, 1, 1, 1.0);
    KeyboardDevice = AvaloniaLocator.Current.GetService<IKeyboardDevice>();
  }

  public IFrameSession GetSurfaceHandle()
  {
    // The frame session handle comes from the shared storage, keyed by this surface.
    return myFrameBufferStorage.GetHandle(this);
  }

  public void NotifyAboutNewFrame(PixelSize renderSize, PixelSize framebufferSize, nint bitmapHandle)
  {
    // Frames that arrive after disposal are dropped without sending any message.
    if (IsDisposed) return;

    string? draftDirectory;
    bool shouldSave;
    lock (this)
    {
      draftDirectory = mySavedFrameFolder;
      shouldSave = myShouldSaveFrameOnce;
      // Clearing the flag inside the lock means one FrameDebugMessage saves at most one frame.
      myShouldSaveFrameOnce = false;
    }

    if (shouldSave && !string.IsNullOrWhiteSpace(draftDirectory))
    {
      try
      {
        // The handle is wrapped as an opaque Bgra8888 bitmap of renderSize with a stride of 4
        // bytes per pixel, so 800 pixels wide gives 3200 bytes per row; any failure to save is
        // only logged.
        using var wb = new WriteableBitmap(PixelFormat.Bgra8888, AlphaFormat.Opaque, bitmapHandle, renderSize, new Vector(96, 96), renderSize.Width * 4);
        wb.Save(Path.Combine(draftDirectory, $"Server_{Guid.NewGuid()}.png"));
      }
      catch (Exception e)
      {
        myLogger.LogException(e);
      }
    }

    // The message carries both sizes, and the render size may be smaller than the framebuffer
    // size.
    var newFrameMsg = new NewFrameMessage(myWindowId, renderSize.Width, renderSize.Height, framebufferSize.Width, framebufferSize.Height);

    // Firing is deferred to the server scheduler and tied to the window lifetime.
    ServerScheduler.Queue(myLifetime, () =>
    {
      myServerModel.ServerMessage.Fire(newFrameMsg);
    });
  }

  public void ResizeFramebuffer(int renderWidth, int renderHeight, int framebufferWidth, int framebufferHeight)
  {
    var sharedMemoryFileNames = myFrameBufferStorage.Resize(framebufferWidth, framebufferHeight);
    // A null result from the storage means there are no new shared memory files, so no init
    // message is sent.
    if (sharedMemoryFileNames == null) return;

    // File names are copied into a list when the message is built.
    var initFramebufferMsg = new InitFramebufferMessage(renderWidth, renderHeight, framebufferWidth, framebufferHeight, sharedMemoryFileNames.ToList());
    ServerScheduler.Queue(myLifetime, () =>
    {
      myServerModel.ServerMessage.Fire(initFramebufferMsg);
    });
  }

  public override void SetCursor(ICursorImpl cursor)
  {
    // Any cursor that is not an OffscreenCursor, including null, is reported as the default arrow.
    CursorType currentCursor = (cursor as OffscreenCursor)?.CursorType ?? CursorType.DefaultArrow;

    ServerScheduler.Queue(myLifetime, () =>
    {
      myServerModel.ServerMessage.Fire(new NewCursorMessage(currentCursor));
    });
  }

  public void HandleClientMessage([NotNull] BaseClientMessage msg)
  {
    if (msg == null) throw new ArgumentNullException(nameof(msg));
    var root = InputRoot as RiderControlRoot;

    switch (msg)
    {
      case GainFocusMessage:
        root?.GainControlFocus();
        break;
      case FocusLostMessage:
        root?.LostControlFocus();
        break;
      case ResizeWindowMessage { Resolution: var res }:
        // A client resize makes this surface take ownership of the shared framebuffer storage
        // before the size changes; WindowShown only resizes.
        myFrameBufferStorage.AcquireOwnership(this);
        Resize(res);
        break;
      case WindowShown { Resolution: var res}:
        Resize(res);
        break;
      case InvokeActionMessage { ActionId: var actionId } invokeMsg:
        if (root is null) break;
        // Context-menu actions skip the window id and focus checks: the id with the prefix removed
        // goes to the application's ICustomActionExecutor.
        if (actionId.StartsWith("__CtxMenu__"))
        {
          ((AvaloniaApplication)global::Avalonia.Application.Current).GetService<ICustomActionExecutor>().Execute(actionId.Substring("__CtxMenu__".Length));
          break;
        }

        if (invokeMsg.WindowId != myWindowId)
        {
          break;
        }

        // Other actions run only when focus is within this root or its content and the focused
        // element is a Control, and only if the command can execute.
        if (FocusUtils.GetFocusScope() != root.Content && FocusUtils.GetFocusScope() != root) break;
        if (FocusUtils.GetFocusedElement() is not Control focused) break;
        var command = new ExecuteActionCommand(focused, new PlatformActionId(invokeMsg.ActionId));

        if (command.CanExecute(null)) command.Execute(null);
        break;
    }
  }

  public void FrameReceived()
  {
    myFrameBufferStorage.FrameReceived(this);
  }

  private void Resize(Resolution newResolution)
  {
    var lockTaken = false;
    try
    {
      myLock.Enter(ref lockTaken);
      myResolution = newResolution;
      // ClientSize uses the logical screen size and RenderScaling carries the scale, both set
      // under the same lock as the resolution.
      ClientSize = new Size(myResolution.ScreenWidth, myResolution.ScreenHeight);
      RenderScaling = newResolution.ScaleFactor;
    }
    finally
    {
      if (lockTaken) myLock.Exit();
    }
  }

  /// <summary>
  /// Latest pointer position waiting to be delivered; handling a PointerMovedEventMessage takes it
  /// atomically.
  /// </summary>
  internal PointerMovedEventMessage? LastPointerMovement;


  public void HandleInputMessage([NotNull] BaseInputMessage msg, bool isInternal)
  {
    if (msg == null) throw new ArgumentNullException(nameof(msg));
    switch (msg)
    {
      case PointerMovedEventMessage:
        // The move message's own fields are not used: the stored movement is taken and cleared, so
        // moves coalesce and a move with nothing stored is ignored.
        var lm = Interlocked.Exchange(ref LastPointerMovement, null);
        if (lm == null) break;
        var e = new RawPointerEventArgs(MouseDevice, 0, InputRoot, RawPointerEventType.Move,
          new Point(lm.X, lm.Y), lm.Modifiers.GetAvaloniaInputModifiers());
        Input?.Invoke(e);
        break;
      case PointerPressedEventMessage move:
        // Pressed and released messages map the same button through MapInputButton, passing true
        // or false respectively.
        Input?.Invoke(new RawPointerEventArgs(MouseDevice, 0, InputRoot, move.Button.MapInputButton(true),
          new Point(move.X, move.Y), move.Modifiers.GetAvaloniaInputModifiers()));
        break;
      case PointerReleasedEventMessage move:
        Input?.Invoke(new RawPointerEventArgs(MouseDevice, 0, InputRoot, move.Button.MapInputButton(false),
          new Point(move.X, move.Y), move.Modifiers.GetAvaloniaInputModifiers()));
        break;
      case PointerLeaveMessage leave:
        // -1, -1 is some sort of magic value to hide rollover in controls
        Input?.Invoke(new RawPointerEventArgs(MouseDevice, 0, InputRoot, RawPointerEventType.LeaveWindow, new Point(-1, -1), leave.Modifiers.GetAvaloniaInputModifiers()));
        break;
      case ScrollEventMessage scroll:
        Input?.Invoke(new RawMouseWheelEventArgs(MouseDevice, 0, InputRoot, new Point(scroll.X, scroll.Y),
          new Vector(scroll.DeltaX, scroll.DeltaY), scroll.Modifiers.GetAvaloniaInputModifiers()));
        break;
      case KeyEventMessage keyMsg:
        // The key code from the message is cast directly to Avalonia's Key.
        var key = (Key)keyMsg.Key;
        // For internal messages, releasing D while Ctrl and Shift are held also calls DebugData
        // before the key is forwarded.
        if (isInternal && !keyMsg.IsDown && keyMsg.Modifiers.Contains(InputModifiers.Control) &&
            keyMsg.Modifiers.Contains(InputModifiers.Shift) && key == Key.D) DebugData();
        Input?.Invoke(new RawKeyEventArgs(KeyboardDevice, 0, InputRoot, keyMsg.IsDown ? RawKeyEventType.KeyDown : RawKeyEventType.KeyUp, key, keyMsg.Modifiers.GetAvaloniaInputModifiers()));
        break;
      case TextInputEventMessage text:
      {
        // PumpMessages for Android QWERTZ+AZERTY IME KeyDown issue.
        JetBrains.Threading.JetDispatcher.PumpMessagesOnce();
        Input?.Invoke(new RawTextInputEventArgs(KeyboardDevice, 0, InputRoot, text.Text));
        break;
      }
      case FrameDebugMessage debugMsg:
      {
        // This uses the same monitor as NotifyAboutNewFrame, which is separate from the SpinLock.
        lock (this)
        {
          myShouldSaveFrameOnce = true;
          mySavedFrameFolder = debugMsg.SaveFolder;
        }
        break;
      }
    }
  }
}
