// Stands in for the profiler engine's state of a core operation: its name and done part (0 to 1).
namespace JetBrains.Profiler.Profile;

public interface IProgressStatus
{
  string OperationName { get; }
  double Progress { get; }
}
