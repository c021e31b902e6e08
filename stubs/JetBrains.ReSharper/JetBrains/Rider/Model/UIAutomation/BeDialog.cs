// Stands in for the IDE's UI model of a dialog the frontend shows: its content and its buttons.
using System;
using System.Collections.Generic;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeDialog : BeControl
{
  public BeDialog(BeControl content, string title, string id)
  {
    Content = content;
    Title = title;
    Id = id;
  }

  public BeControl Content { get; }
  public string Title { get; }
  public string Id { get; }

  /// <summary>The buttons in order: their text and what a click does (null only closes the dialog).</summary>
  public List<(string Text, Action? OnClick)> Buttons { get; } = new();
}
