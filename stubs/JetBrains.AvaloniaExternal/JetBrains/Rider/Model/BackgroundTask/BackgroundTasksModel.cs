// Stands in for the IDE frontend's backgroundtask protocol model, bound by the UI host launcher.
using JetBrains.Rd.Base;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model.BackgroundTask
{
  public class BackgroundTasksModel : RdExtBase
  {
    public BackgroundTasksModel() => new ReflectionRdActivator(new ReflectionSerializers()).ReflectionInit(this);
  }
}
