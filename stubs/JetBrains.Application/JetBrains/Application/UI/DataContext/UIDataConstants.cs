// Stands in for the IDE's keys of UI data in a user action's context.
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.PopupLayout;

namespace JetBrains.Application.UI.DataContext;

public static class UIDataConstants
{
  public static readonly DataConstant<PopupWindowContextSource> PopupWindowContextSource = new("PopupWindowContextSource");
}
