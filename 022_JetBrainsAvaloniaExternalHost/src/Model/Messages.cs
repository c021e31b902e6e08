/*
 * The message records carried by the window models' signals fall into three families. Client
 * messages are about a window's lifecycle, size and focus. Input messages carry pointer, scroll,
 * key and text events, each with the modifiers held. Server messages carry framebuffer setup, new
 * frames, cursors and focus. Each family derives from one abstract record, so a single signal
 * carries every message of its family.
 */
using System;
using System.Collections.Generic;
using JetBrains.UI.Avalonia.Input;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Modifiers travel as a list of members, not as bit flags. The values run from 0 to 6 and cannot
  /// be combined with bitwise OR.
  /// </summary>
  public enum InputModifiers
  {
    Alt,
    Control,
    Shift,
    Win,
    LeftMouseButton,
    RightMouseButton,
    MiddleMouseButton
  }

  public enum MouseButton
  {
    /// <summary>
    /// The zero value.
    /// </summary>
    None,
    Left,
    Right,
    Middle
  }

  /// <summary>
  /// Base record for the client messages of the input model's ClientMessage signal.
  /// </summary>
  public abstract record BaseClientMessage;
  public sealed record WindowShown(Resolution Resolution) : BaseClientMessage;
  /// <summary>
  /// These records have no members, so any two instances of the same record type compare equal.
  /// </summary>
  public sealed record WindowHidden : BaseClientMessage;
  public sealed record CloseWindow : BaseClientMessage;
  public sealed record ResizeWindowMessage(Resolution Resolution) : BaseClientMessage;
  public sealed record GainFocusMessage : BaseClientMessage;
  public sealed record FocusLostMessage : BaseClientMessage;
  public sealed record InvokeActionMessage(Guid WindowId, string ActionId) : BaseClientMessage;

  /// <summary>
  /// Base record for the input model's InputMessage signal.
  /// </summary>
  public abstract record BaseInputMessage;
  /// <summary>
  /// X and Y are doubles, so fractional pointer positions are kept.
  /// </summary>
  public sealed record PointerMovedEventMessage(double X, double Y, List<InputModifiers> Modifiers) : BaseInputMessage;
  public sealed record PointerPressedEventMessage(MouseButton Button, double X, double Y, List<InputModifiers> Modifiers) : BaseInputMessage;
  public sealed record PointerReleasedEventMessage(MouseButton Button, double X, double Y, List<InputModifiers> Modifiers) : BaseInputMessage;
  public sealed record PointerLeaveMessage(List<InputModifiers> Modifiers) : BaseInputMessage;
  public sealed record ScrollEventMessage(double X, double Y, double DeltaX, double DeltaY, List<InputModifiers> Modifiers) : BaseInputMessage;
  /// <summary>Key is the Avalonia key code.</summary>
  public sealed record KeyEventMessage(int Key, bool IsDown, List<InputModifiers> Modifiers) : BaseInputMessage;
  public sealed record TextInputEventMessage(string Text) : BaseInputMessage;
  /// <summary>
  /// Carries only the folder name given with the request.
  /// </summary>
  public sealed record FrameDebugMessage(string SaveFolder) : BaseInputMessage;

  /// <summary>
  /// Base record for the server model's ServerMessage signal.
  /// </summary>
  public abstract record BaseServerMessage;
  /// <summary>Names the shared-memory frames the window renders into, in slot order.</summary>
  public sealed record InitFramebufferMessage(int RenderWidth, int RenderHeight, int FramebufferWidth, int FramebufferHeight, List<string> FrameNames) : BaseServerMessage;
  /// <summary>
  /// Names the window and carries both the render size and the framebuffer size, which can differ.
  /// </summary>
  public sealed record NewFrameMessage(Guid WindowId, int RenderWidth, int RenderHeight, int FramebufferWidth, int FramebufferHeight) : BaseServerMessage;
  public sealed record NewCursorMessage(CursorType Cursor) : BaseServerMessage;
  public sealed record WindowRootGotFocusMessage : BaseServerMessage;
}
