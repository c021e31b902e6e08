// Stands in for the profiler libraries' reasons why a snapshot can't be processed.
namespace JetBrains.DotTrace.DalInterface.Timeline.Processing;

public enum ErrorCase
{
  Other,
  // The snapshot was written by an older profiler that only its own viewer reads.
  DotTrace241,
  // The snapshot was written by a newer profiler than this viewer.
  DotTraceVersionFuture
}
