// Stands in for the designer SDK's notification service contract.
using Microsoft.DotNet.DesignTools.Protocol.Notifications;

namespace Microsoft.DotNet.DesignTools.Services
{
  public interface INotificationService
  {
    void SendGlobalNotification(string name, NotificationData data);

    void SendNotification(string name, NotificationData data);

    void SendObjectNotification(string name, object obj, NotificationData data);

    void SendGlobalNotification<TData>(TData data) where TData : NotificationData;

    void SendNotification<TData>(TData data) where TData : NotificationData;

    void SendObjectNotification<TData>(object obj, TData data) where TData : NotificationData;
  }
}
