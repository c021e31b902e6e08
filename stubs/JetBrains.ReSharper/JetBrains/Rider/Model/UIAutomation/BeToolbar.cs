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

  // An item the program built as a view model of its own type: a control here.
  public BeToolbar AddItem(object item) => AddItem((BeControl) item);

  public void AddItems(IEnumerable<BeControl> items) => myItems.AddRange(items);

  public void InsertItem(int index, BeControl item) => myItems.Insert(index, item);

  public void RemoveItem(int index) => myItems.RemoveAt(index);

  public int ItemsCount() => myItems.Count;
}
