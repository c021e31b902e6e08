// Stands in for the profiler libraries' control handed to a scheduled task.

namespace JetBrains.Common.Util;

public interface IExecutionController
{
}
