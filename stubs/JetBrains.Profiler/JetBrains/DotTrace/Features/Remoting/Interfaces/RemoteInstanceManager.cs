// Stands in for the profiler libraries' registry of running standalone viewers: none runs beside the IDE here.
using JetBrains.Application;
using JetBrains.Util;

namespace JetBrains.DotTrace.Features.Remoting.Interfaces;

[ShellComponent]
public class RemoteInstanceManager : IRemoteInstanceManager
{
  public bool TryActivateExisting(FileSystemPath path) => false;
}
