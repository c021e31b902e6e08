// Stands in for the host platform's attribute that registers a class as a group of actions (a menu).
using System;

namespace JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActionGroupAttribute : Attribute
{
  public ActionGroupAttribute()
  {
  }

  public ActionGroupAttribute(ActionGroupInsertStyles insertStyles) => InsertStyles = insertStyles;

  public ActionGroupInsertStyles InsertStyles { get; }

  public Type? TextResourceType { get; set; }

  public string? TextResourceName { get; set; }
}
