// Stands in for the profiler engine's names of a snapshot's threads.
using JetBrains.Common.Timeline.EventLog.Interface;

namespace JetBrains.DotTrace.Features.Timeline.Threads;

public interface IThreadNameProvider
{
  string GetName(ThreadId thread);
}
