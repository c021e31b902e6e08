// Stands in for the profiler libraries' choice of whether the user may cancel a job.
namespace JetBrains.Profiler;

public enum TaskCancelable
{
  No,
  Yes
}
