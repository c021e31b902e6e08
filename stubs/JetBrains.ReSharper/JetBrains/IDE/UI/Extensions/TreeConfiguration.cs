// Stands in for the IDE's description of a tree grid (columns, selection, borders, throttled updates, context menu); the frontend draws it.
using System;
using System.Collections.Generic;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Threading;

namespace JetBrains.IDE.UI.Extensions;

public class TreeConfiguration
{
  /// <summary>
  /// The stub keeps only the columns and selection and drops the child offset, headers, borders and
  /// root, which the IDE's configuration passes to the frontend.
  /// </summary>
  public TreeConfiguration(IEnumerable<(string Header, BeUnitSize Width, BeAlignment Alignment)> columns, BeTreeSelection selection,
    ChildOffsetSize childOffset, bool showHeaders, BeShowBorders borders, bool showRoot)
  {
    Columns = new List<(string, BeUnitSize, BeAlignment)>(columns);
    Selection = selection;
  }

  public TreeConfiguration(BeTreeSelection selection, ChildOffsetSize childOffset, bool showRoot = false, BeShowBorders borders = default, object? contextMenu = null)
    : this(Array.Empty<(string, BeUnitSize, BeAlignment)>(), selection, childOffset, false, borders, showRoot)
  {
  }

  public IReadOnlyList<(string Header, BeUnitSize Width, BeAlignment Alignment)> Columns { get; }

  public BeTreeSelection Selection { get; }

  public IViewableProperty<BeScrollSettings> AutoScroll { get; } = new ViewableProperty<BeScrollSettings>(BeScrollSettings.None);

  public string? ContextMenuId { get; private set; }

  public string? DefaultActionId { get; private set; }

  public TreeConfiguration EnableThrottling(Func<Lifetime, GroupingEvent> createEvent) => this;

  public TreeConfiguration WithContextMenu(ActionGroupHost host, string contextMenuId, string defaultActionId, ActionModelTransformer? transformer = null)
  {
    ContextMenuId = contextMenuId;
    DefaultActionId = defaultActionId;
    return this;
  }
}
