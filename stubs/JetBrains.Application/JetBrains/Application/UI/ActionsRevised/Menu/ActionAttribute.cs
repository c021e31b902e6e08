// Stands in for the platform's action registration: the action's text as a resource of a resource class.
using System;

namespace JetBrains.Application.UI.ActionsRevised.Menu
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ActionAttribute : Attribute
  {
    public ActionAttribute(Type resourceType, string textResourceName)
    {
      ResourceType = resourceType;
      TextResourceName = textResourceName;
    }

    public Type ResourceType { get; }

    public string TextResourceName { get; }

    public int Id { get; set; }

    public string DefaultShortcutText { get; set; }
  }
}
