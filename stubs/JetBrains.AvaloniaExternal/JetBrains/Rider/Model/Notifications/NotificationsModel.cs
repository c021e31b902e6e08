// Stands in for the IDE frontend's notifications protocol model, bound by the UI host launcher.
using JetBrains.Rd.Base;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model.Notifications
{
  public class NotificationsModel : RdExtBase
  {
    public NotificationsModel() => new ReflectionRdActivator(new ReflectionSerializers()).ReflectionInit(this);
  }
}
