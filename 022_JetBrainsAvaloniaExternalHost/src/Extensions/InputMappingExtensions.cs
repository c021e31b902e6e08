/*
 * Translates input data from the remote protocol model into Avalonia raw input types: a list of
 * modifier enum values becomes one combined RawInputModifiers flag set, and a mouse button plus
 * its pressed state becomes a raw pointer event type.
 */
using System.Collections.Generic;
using Avalonia.Input;
using Avalonia.Input.Raw;
using InputModifiers = JetBrains.Rider.Model.InputModifiers;
using MouseButton = JetBrains.Rider.Model.MouseButton;

namespace JetBrains.AvaloniaExternal.Host.Extensions
{
  public static class InputMappingExtensions
  {
    /// <summary>
    /// Folds every entry into one flag set with bitwise OR, so duplicates are harmless; for example
    /// Control and Shift give Control | Shift, a null list gives None, and values with no matching
    /// case are skipped.
    /// </summary>
    public static RawInputModifiers GetAvaloniaInputModifiers(this List<InputModifiers> modifiers)
    {
      var avaloniaModifiers = RawInputModifiers.None;
      if (modifiers is null)
      {
        return avaloniaModifiers;
      }
      foreach (var inputModifier in modifiers)
      {
        switch (inputModifier)
        {
          case InputModifiers.Alt:
            avaloniaModifiers |= RawInputModifiers.Alt;
            break;
          case InputModifiers.Control:
            avaloniaModifiers |= RawInputModifiers.Control;
            break;
          case InputModifiers.LeftMouseButton:
            avaloniaModifiers |= RawInputModifiers.LeftMouseButton;
            break;
          case InputModifiers.RightMouseButton:
            avaloniaModifiers |= RawInputModifiers.RightMouseButton;
            break;
          case InputModifiers.MiddleMouseButton:
            avaloniaModifiers |= RawInputModifiers.MiddleMouseButton;
            break;
          case InputModifiers.Shift:
            avaloniaModifiers |= RawInputModifiers.Shift;
            break;
          // The Win key is reported to Avalonia as Meta.
          case InputModifiers.Win:
            avaloniaModifiers |= RawInputModifiers.Meta;
            break;
        }
      }
      
      return avaloniaModifiers;
    }
    
    /// <summary>
    /// The pressed flag chooses between the Down and Up event of the matching button; any button
    /// other than left, right or middle falls through to Move.
    /// </summary>
    public static RawPointerEventType MapInputButton(this MouseButton button, bool pressed)
    {
      switch (button)
      {
        case MouseButton.Left:
          return pressed ? RawPointerEventType.LeftButtonDown : RawPointerEventType.LeftButtonUp;
        case MouseButton.Right:
          return pressed ? RawPointerEventType.RightButtonDown : RawPointerEventType.RightButtonUp;
        case MouseButton.Middle:
          return pressed ? RawPointerEventType.MiddleButtonDown : RawPointerEventType.MiddleButtonUp;
      }
      return RawPointerEventType.Move;
    }
  }
}
