// Stands in for the IDE's UI model of a toolbar: its items in order.
using System.Collections.Generic;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeToolbar : BeControl
{
  private readonly List<BeControl> myItems = new();

  public BeToolbar(BeControl? content = null, BeDock dock = BeDock.Top)
  {
    Content = content;
    if (content != null) myItems.Add(content);
    Dock = dock;
  }

  public BeControl? Content { get; }

  public BeDock Dock { get; }

  public IReadOnlyList<BeControl> Items => myItems;

  public BeToolbar AddItem(BeControl item)
  {
    myItems.Add(item);
    return this;
  }
}
