// Stands in for the IDE's protocol model of a link in a notification.

namespace JetBrains.Rider.Model.Notifications;

public sealed class NotificationHyperlink
{
}
