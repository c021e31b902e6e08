// Stands in for the IDE's settings of a tree grid: selection, borders, throttled updates and its context menu.
using System;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Threading;

namespace JetBrains.IDE.UI.Extensions;

public class TreeConfiguration
{
  public TreeConfiguration(BeTreeSelection selection, ChildOffsetSize childOffset, bool showRoot, BeShowBorders borders, object? contextMenu = null) =>
    Selection = selection;

  public BeTreeSelection Selection { get; }

  public string? ContextMenuId { get; private set; }

  public string? DefaultActionId { get; private set; }

  public TreeConfiguration EnableThrottling(Func<Lifetime, GroupingEvent> createEvent) => this;

  public TreeConfiguration WithContextMenu(ActionGroupHost host, string contextMenuId, string defaultActionId, ActionModelTransformer? transformer)
  {
    ContextMenuId = contextMenuId;
    DefaultActionId = defaultActionId;
    return this;
  }
}
