using JetBrains.Rd.Base;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  /// <summary>The model between the IDE frontend and the memory profiler's UI process.</summary>
  public class DotMemoryRiderModel : RdExtBase
  {
    public DotMemoryRiderModel() => new ReflectionRdActivator(new ReflectionSerializers()).ReflectionInit(this);

    /// <summary>Asked before the IDE closes the workspace at the given path; the process may refuse.</summary>
    public RdCall<string, bool> CanCloseWorkspace { get; }
  }

  /// <summary>The program that hosts the UI process, as told by its environment.</summary>
  public enum HostProcess
  {
    Unknown,
    Rider,
    VisualStudio
  }
}
