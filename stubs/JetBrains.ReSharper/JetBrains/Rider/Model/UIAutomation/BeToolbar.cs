// Stands in for the IDE's UI model of a toolbar.
using System.Collections.Generic;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeToolbar : BeControl
{
  private readonly List<BeControl> myItems = new();

  public BeToolbar(BeControl? content = null, BeDock dock = BeDock.Top)
  {
    if (content != null) myItems.Add(content);
    Dock = dock;
  }

  public BeDock Dock { get; }

  public IReadOnlyList<BeControl> Items => myItems;

  public BeToolbar AddItem(BeControl item)
  {
    myItems.Add(item);
    return this;
  }
}
