// Stands in for the IDE's popup menu: its items, their descriptions and the click on one; nothing is drawn.
using System;
using System.Collections.Generic;
using JetBrains.Application.UI.Controls.JetPopupMenu.Detail;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.Lifetimes;
using JetBrains.DataFlow;

namespace JetBrains.Application.UI.Controls.JetPopupMenu;

public class JetPopupMenu
{
  [Flags]
  public enum ShowWhen
  {
    IfNoActiveMode = 1,
    AutoExecuteIfSingleItem = 2,
    NoItemsBannerIfNoItems = 4,
    IntentLostOrOrdinaryKeyPressed = 8
  }

  public class DescribeItemArgs : DescribeItemEventArgs
  {
    public DescribeItemArgs(object key) : base(key)
    {
    }
  }

  public class Event<T>
  {
    private readonly List<Action<T>> myHandlers = new();

    public void Advise(Action<T> handler) => myHandlers.Add(handler);

    public void Advise(Lifetime lifetime, Action<T> handler) => lifetime.Bracket(() => myHandlers.Add(handler), () => myHandlers.Remove(handler));

    public void Fire(T value) => myHandlers.ForEach(h => h(value));
  }

  public IProperty<WindowlessControlAutomation?> Caption { get; } = new Property<WindowlessControlAutomation?>("Caption");

  public JetPopupMenuItemKeys ItemKeys { get; } = new();

  public JetPopupMenuDocument? Document { get; } = new();

  public PopupWindowContextSource? PopupWindowContextSource { get; set; }

  public WindowlessControlAutomation? NoItemsBanner { get; set; }

  public Event<DescribeItemArgs> DescribeItem { get; } = new();

  public Event<object> ItemClicked { get; } = new();
}
