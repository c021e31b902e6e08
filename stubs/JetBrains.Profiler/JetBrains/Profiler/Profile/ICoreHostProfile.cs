// Stands in for the profiler engine's connection to the measuring core in one profiled process.
using JetBrains.Collections.Viewable;

namespace JetBrains.Profiler.Profile;

public interface ICoreHostProfile
{
  ProfileeProcessInfo ProfileeProcessInfo { get; }

  // Snapshot transfers from the core: start, progress, finish.
  ISource<CoreOperationEventArgs> Operation { get; }
}
