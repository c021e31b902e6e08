using System;

namespace Mono.Debugging.Client.Events
{
  /// <summary>A message the session shows the user, as a notification or, when asked, a balloon.</summary>
  public class NotificationEventArgs : EventArgs
  {
    public NotificationEventArgs(string message, NotificationType type, bool useBalloon = false)
    {
      Message = message;
      Type = type;
      UseBalloon = useBalloon;
    }

    public string Message { get; }
    public NotificationType Type { get; }
    public bool UseBalloon { get; }
  }
}
