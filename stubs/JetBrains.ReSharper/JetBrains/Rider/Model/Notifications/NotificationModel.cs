// Stands in for the IDE's protocol model of a balloon notification.
using System.Collections.Generic;

namespace JetBrains.Rider.Model.Notifications;

public sealed class NotificationModel
{
  /// <summary>
  /// This stub keeps only title, body and type; the IDE's model also keeps the other arguments.
  /// </summary>
  public NotificationModel(object? projectId, string title, string body, bool isError, RdNotificationEntryType type, List<NotificationHyperlink> hyperlinks,
    object? group, object? id)
  {
    Title = title;
    Body = body;
    Type = type;
  }

  public NotificationModel(object? projectId, string title, string body, bool isError, RdNotificationEntryType type, List<NotificationHyperlink> hyperlinks,
    NotificationAction? notificationAction) : this(projectId, title, body, isError, type, hyperlinks, null, null) =>
    NotificationAction = notificationAction;

  public NotificationAction? NotificationAction { get; }

  public string Title { get; }

  public string Body { get; }

  public RdNotificationEntryType Type { get; }
}
