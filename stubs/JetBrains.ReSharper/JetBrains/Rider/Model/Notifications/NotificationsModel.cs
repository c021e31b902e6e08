// Stands in for the IDE's notifications shown by the frontend; kept in a list here.
using System.Collections.Generic;

namespace JetBrains.Rider.Model.Notifications;

public class NotificationsModel
{
  public List<NotificationModel> Shown { get; } = new();

  public void Notification(NotificationModel notification) => Shown.Add(notification);
}
