// Stands in for the profiler engine's descriptions of a snapshot's threads: here, whether a thread is the main one.
using JetBrains.Common.Timeline.EventLog.Interface;

namespace JetBrains.DotTrace.Features.Timeline.Threads;

public interface IThreadDescriptorProvider
{
  bool IsMainThread(ThreadId thread);
}
