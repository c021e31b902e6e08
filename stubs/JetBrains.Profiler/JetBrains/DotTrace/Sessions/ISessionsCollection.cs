// Stands in for the profiler libraries' collection of profiling sessions.
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Sessions;

public interface ISessionsCollection
{
  // True while a profiling session runs.
  IDataProvider<bool> HasProfilingSession { get; }
}
