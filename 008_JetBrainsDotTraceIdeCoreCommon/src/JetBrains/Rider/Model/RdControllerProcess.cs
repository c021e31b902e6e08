/*
 * Holds a profiled process's row for the protocol. The pid is fixed at construction, while the
 * name, command line and status are viewable properties that start empty and Running until the
 * backend sets them.
 */
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model
{
  /// <summary>The protocol's row of one profiled process in the active session.</summary>
  public class RdControllerProcess
  {
    public RdControllerProcess(int pid)
    {
      Pid = pid;
    }

    public int Pid { get; }

    public IViewableProperty<string> Name { get; } = new ViewableProperty<string>("");

    public IViewableProperty<string> Cmdline { get; } = new ViewableProperty<string>("");

    public IViewableProperty<RdControllerProcessStatus> Status { get; } = new ViewableProperty<RdControllerProcessStatus>(RdControllerProcessStatus.Running);
  }
}
