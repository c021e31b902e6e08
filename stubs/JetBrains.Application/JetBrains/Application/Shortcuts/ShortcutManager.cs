// Stands in for the host platform's shortcut manager: the scopes an action's shortcut works in.
namespace JetBrains.Application.Shortcuts;

public static class ShortcutManager
{
  public enum ShortcutScope
  {
    TextEditor,
    Global
  }
}
