// Stands in for the IDE frontend's backgroundtask protocol model, bound by the UI host launcher.
using JetBrains.Collections.Viewable;
using JetBrains.Rd.Base;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model.BackgroundTask
{
  public class BackgroundTasksModel : RdExtBase
  {
    public BackgroundTasksModel() => new ReflectionRdActivator(new ReflectionSerializers()).ReflectionInit(this);

    /// <summary>The tasks the frontend lists, by id.</summary>
    public ViewableMap<int, BackgroundTaskModel> Tasks { get; } = new();
  }
}
