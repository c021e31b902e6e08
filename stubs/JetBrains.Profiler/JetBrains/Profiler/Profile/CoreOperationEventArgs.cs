// Stands in for the profiler engine's step of a core operation (a snapshot transfer).

namespace JetBrains.Profiler.Profile;

public class CoreOperationEventArgs
{
  public CoreOperationEventArgs(StartProgressFinish action, IProgressStatus status)
  {
    Action = action;
    Status = status;
  }

  public StartProgressFinish Action { get; }
  public IProgressStatus Status { get; }
}
