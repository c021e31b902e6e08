// Stands in for the IDE frontend's notifications protocol model; notifications shown are kept in a list here.
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model.Notifications;

public class NotificationsModel : RdExtBase
{
  public NotificationsModel()
  {
    new ReflectionRdActivator(new ReflectionSerializers()).ReflectionInit(this);
    NotificationSignal.Advise(Lifetime.Eternal, Notification);
  }

  /// <summary>A notification fired here is shown like one passed to <see cref="Notification"/>.</summary>
  public Signal<NotificationModel> NotificationSignal { get; } = new();

  public List<NotificationModel> Shown { get; } = new();

  public void Notification(NotificationModel notification) => Shown.Add(notification);
}
