// Stands in for the IDE's dialog shown by the frontend, with its content and OK action.
using System;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Options;

public sealed class BeDialog : BeControl
{
  public BeDialog(string title, BeControl content, Action onOk)
  {
    Title = title;
    Content = content;
    Ok = onOk;
  }

  public string Title { get; }

  public BeControl Content { get; }

  public Action Ok { get; }
}
