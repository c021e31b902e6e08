// Stands in for the IDE's protocol model of one row of a tree grid: the node it shows, its state (such as whether it is selected) and its cells.
using System.Collections.Generic;
using JetBrains.IDE.UI.Extensions;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeTreeGridRow
{
  public BeTreeGridRow(object node, BeTreeNodeProperties properties, List<BeControl> cells)
  {
    Node = node;
    Properties = properties;
    Cells = cells;
  }

  public object Node { get; }
  public BeTreeNodeProperties Properties { get; }
  public IReadOnlyList<BeControl> Cells { get; }
}
