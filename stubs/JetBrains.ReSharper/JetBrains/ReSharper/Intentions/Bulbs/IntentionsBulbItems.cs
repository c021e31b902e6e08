// Stands in for the IDE's bulb menu items being collected for the caret's place.
using System.Collections.Generic;
using JetBrains.Application.UI.Controls.BulbMenu.Items;

namespace JetBrains.ReSharper.Intentions.Bulbs;

public class IntentionsBulbItems
{
  public List<BulbMenuItem> Items { get; } = new();

  public void AddItem(BulbMenuItem item) => Items.Add(item);

  public void AddItems(IEnumerable<BulbMenuItem> items) => Items.AddRange(items);
}
