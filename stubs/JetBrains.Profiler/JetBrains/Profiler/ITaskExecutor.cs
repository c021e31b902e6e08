// Stands in for the profiler libraries' runner of a long job with a progress indicator.
using System;
using JetBrains.Application.Progress;

namespace JetBrains.Profiler;

public interface ITaskExecutor
{
  /// <summary>True when the job ran to its end.</summary>
  bool ExecuteTask(string name, TaskCancelable cancelable, Action<IProgressIndicator> task);
}
