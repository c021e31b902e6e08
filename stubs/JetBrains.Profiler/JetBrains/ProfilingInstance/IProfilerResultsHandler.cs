// Stands in for the profiler libraries' receiver of the snapshots a profiling run saves.
using JetBrains.Profiler.Profile;
using JetBrains.Util;

namespace JetBrains.ProfilingInstance;

public interface IProfilerResultsHandler : ICustomProfilingViewer
{
  void SnapshotSaved(FileSystemPath snapshotPath, ProfileeProcessInfo process);
}
