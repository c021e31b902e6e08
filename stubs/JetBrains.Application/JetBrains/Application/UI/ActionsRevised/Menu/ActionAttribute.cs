// Stands in for the host platform's attribute that registers a class as a user action, with its text, icon and shortcuts.
using System;

namespace JetBrains.Application.UI.ActionsRevised.Menu;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActionAttribute : Attribute
{
  public ActionAttribute(Type resourceType, string textResourceName)
  {
    ResourceType = resourceType;
    TextResourceName = textResourceName;
  }

  public ActionAttribute(string actionId, Type resourceType, string textResourceName) : this(resourceType, textResourceName) =>
    ActionId = actionId;

  public string? ActionId { get; }

  public Type ResourceType { get; }

  public string TextResourceName { get; }

  public Type? Icon { get; set; }

  public string[]? VsShortcuts { get; set; }

  public string[]? IdeaShortcuts { get; set; }

  public int Id { get; set; }

  public string? DefaultShortcutText { get; set; }

  public JetBrains.Application.Shortcuts.ShortcutManager.ShortcutScope ShortcutScope { get; set; }
}
