// Stands in for the IDE's description of a tree grid (columns, selection, borders, context menu); the frontend draws it.
using System;
using System.Collections.Generic;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Threading;

namespace JetBrains.IDE.UI.Extensions;

public class TreeConfiguration
{
  public TreeConfiguration(IEnumerable<(string Header, BeUnitSize Width, BeAlignment Alignment)> columns, BeTreeSelection selection,
    ChildOffsetSize childOffset, bool showHeaders, BeShowBorders borders, bool showRoot)
  {
    Columns = new List<(string, BeUnitSize, BeAlignment)>(columns);
    Selection = selection;
  }

  public IReadOnlyList<(string Header, BeUnitSize Width, BeAlignment Alignment)> Columns { get; }
  public BeTreeSelection Selection { get; }
  public string? ContextMenuActionId { get; private set; }
  public string? DefaultActionId { get; private set; }

  public TreeConfiguration WithContextMenu(ActionGroupHost actionHost, string contextMenuActionId, string defaultActionId)
  {
    ContextMenuActionId = contextMenuActionId;
    DefaultActionId = defaultActionId;
    return this;
  }
}
