// Stands in for the IDE's kinds of notification.

namespace JetBrains.Rider.Model.Notifications;

public enum RdNotificationEntryType
{
  INFO,
  WARN,
  ERROR
}
