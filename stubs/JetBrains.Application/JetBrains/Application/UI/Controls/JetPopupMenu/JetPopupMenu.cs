// Stands in for the IDE's popup menu: its items, their descriptions and the click on one; nothing is drawn.
using System;
using System.Collections.Generic;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.DataFlow;

namespace JetBrains.Application.UI.Controls.JetPopupMenu;

public class JetPopupMenu
{
  [Flags]
  public enum ShowWhen
  {
    IfNoActiveMode = 1,
    AutoExecuteIfSingleItem = 2,
    NoItemsBannerIfNoItems = 4
  }

  public class ItemDescriptor
  {
    public string Text { get; set; } = "";

    public MenuItemStyle Style { get; set; }
  }

  public class DescribeItemArgs
  {
    public DescribeItemArgs(object key) => Key = key;

    public object Key { get; }

    public ItemDescriptor Descriptor { get; } = new();
  }

  public class Event<T>
  {
    private readonly List<Action<T>> myHandlers = new();

    public void Advise(Action<T> handler) => myHandlers.Add(handler);

    public void Fire(T value) => myHandlers.ForEach(h => h(value));
  }

  public IProperty<WindowlessControlAutomation?> Caption { get; } = new Property<WindowlessControlAutomation?>("Caption");

  public List<object> ItemKeys { get; } = new();

  public PopupWindowContextSource? PopupWindowContextSource { get; set; }

  public WindowlessControlAutomation? NoItemsBanner { get; set; }

  public Event<DescribeItemArgs> DescribeItem { get; } = new();

  public Event<object> ItemClicked { get; } = new();
}
