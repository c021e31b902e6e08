// Stands in for the IDE's popup menus: a shown menu describes its items and keeps them (with its banner) for the user to pick, which the program playing the IDE does.
using System;
using System.Linq;
using JetBrains.Lifetimes;

namespace JetBrains.Application.UI.Controls.JetPopupMenu;

[ShellComponent]
public class JetPopupMenus
{
  /// <summary>The menu shown last, with its items described.</summary>
  public JetPopupMenu? Shown { get; private set; }

  public JetPopupMenu Create() => new();

  public void ShowModal(JetPopupMenu menu, JetPopupMenu.ShowWhen when)
  {
    Shown = menu;
    var items = menu.ItemKeys.Select(key => new JetPopupMenu.DescribeItemArgs(key)).ToList();
    items.ForEach(menu.DescribeItem.Fire);
    if (items.Count == 1 && when.HasFlag(JetPopupMenu.ShowWhen.AutoExecuteIfSingleItem))
      menu.ItemClicked.Fire(items[0].Key);
  }

  public void ShowModal(JetPopupMenu.ShowWhen when, Action<Lifetime, JetPopupMenu> fill)
  {
    var menu = Create();
    fill(Lifetime.Eternal, menu);
    ShowModal(menu, when);
  }
}
