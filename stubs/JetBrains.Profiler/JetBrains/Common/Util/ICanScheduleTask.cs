// Stands in for the profiler libraries' task queue that runs work handed to it.
using System;
using System.Threading.Tasks;

namespace JetBrains.Common.Util;

public interface ICanScheduleTask
{
  Task Schedule(Action<IExecutionController> task);

  Task<T> Schedule<T>(Func<IExecutionController, T> task);
}
