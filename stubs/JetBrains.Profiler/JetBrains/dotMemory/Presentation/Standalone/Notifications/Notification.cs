// Stands in for the memory profiler's notification: its text, tooltip and the action it offers, if any.
namespace JetBrains.dotMemory.Presentation.Standalone.Notifications;

public class Notification
{
  public Notification(string menuText, string tooltip, NotificationAction? notificationAction = null)
  {
    MenuText = menuText;
    Tooltip = tooltip;
    NotificationAction = notificationAction;
  }

  public string MenuText { get; }

  public string Tooltip { get; }

  public NotificationAction? NotificationAction { get; }
}
