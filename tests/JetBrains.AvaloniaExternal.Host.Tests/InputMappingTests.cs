/*
 * Checks the extension methods that turn the IDE's input modifiers and mouse buttons into Avalonia
 * raw input values. A modifier list combines into flags, with Win mapping to Meta and a null list
 * to None. A button plus a pressed state picks a down or up event, and no button means a move.
 */
using System.Collections.Generic;
using Avalonia.Input;
using Avalonia.Input.Raw;
using JetBrains.AvaloniaExternal.Host.Extensions;
using JetBrains.Rider.Model;
using InputModifiers = JetBrains.Rider.Model.InputModifiers;
using MouseButton = JetBrains.Rider.Model.MouseButton;

namespace JetBrains.AvaloniaExternal.Host.Tests;

public class InputMappingTests
{
  [Fact]
  public void ModifiersMapToAvaloniaOnes()
  {
    var modifiers = new List<InputModifiers> { InputModifiers.Control, InputModifiers.Win, InputModifiers.LeftMouseButton };
    Assert.Equal(RawInputModifiers.Control | RawInputModifiers.Meta | RawInputModifiers.LeftMouseButton, modifiers.GetAvaloniaInputModifiers());
    Assert.Equal(RawInputModifiers.None, ((List<InputModifiers>)null).GetAvaloniaInputModifiers());
  }

  [Theory]
  [InlineData(MouseButton.Left, true, RawPointerEventType.LeftButtonDown)]
  [InlineData(MouseButton.Right, false, RawPointerEventType.RightButtonUp)]
  [InlineData(MouseButton.Middle, true, RawPointerEventType.MiddleButtonDown)]
  [InlineData(MouseButton.None, true, RawPointerEventType.Move)]
  public void ButtonsMapToPressAndRelease(MouseButton button, bool pressed, RawPointerEventType expected) =>
    Assert.Equal(expected, button.MapInputButton(pressed));
}
