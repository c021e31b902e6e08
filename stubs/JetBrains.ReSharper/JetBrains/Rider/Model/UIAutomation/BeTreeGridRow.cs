// Stands in for the IDE's protocol model of one row of a tree grid: the node it shows, its cells and whether it is selected.
using System.Collections.Generic;
using JetBrains.DataFlow;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeTreeGridRow
{
  public BeTreeGridRow(object node) => Node = node;

  public object Node { get; }
  public IReadOnlyList<BeControl> Cells { get; set; } = new List<BeControl>();
  public IProperty<bool> Selected { get; } = new Property<bool>("Selected", false);
}
