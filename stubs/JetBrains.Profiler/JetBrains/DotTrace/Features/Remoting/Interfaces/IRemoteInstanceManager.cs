// Stands in for the profiler libraries' registry of running standalone viewers that may already show a snapshot.
using JetBrains.Util;

namespace JetBrains.DotTrace.Features.Remoting.Interfaces;

public interface IRemoteInstanceManager
{
  // True when a running viewer already has the snapshot open and was brought forward.
  bool TryActivateExisting(FileSystemPath path);
}
