// Stands in for the UI framework's focus helpers, over the focus manager of the focused element's top level.
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;

namespace JetBrains.UI.Avalonia.Utils
{
  public static class FocusUtils
  {
    /// <summary>The focused element of any open top level, or null.</summary>
    public static IInputElement GetFocusedElement() =>
      (AvaloniaLocator.Current.GetService<IKeyboardDevice>() as KeyboardDevice)?.FocusedElement;

    /// <summary>The top level that holds the focused element.</summary>
    public static IFocusScope GetFocusScope() =>
      (GetFocusedElement() as Visual)?.GetVisualRoot() as IFocusScope;

    public static bool IsFocusWithin(Control control) =>
      GetFocusedElement() is Visual focused && (focused == control || focused.GetVisualAncestors().Contains(control));

    public static void ClearScopeFocus(Control control) =>
      TopLevel.GetTopLevel(control)?.FocusManager?.ClearFocus();
  }
}
