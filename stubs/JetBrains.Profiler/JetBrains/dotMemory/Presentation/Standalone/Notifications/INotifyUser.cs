// Stands in for the memory profiler's service that shows the user a notification.
using JetBrains.Lifetimes;

namespace JetBrains.dotMemory.Presentation.Standalone.Notifications;

public interface INotifyUser
{
  void AddNotification(Lifetime lifetime, Notification notification);
}
