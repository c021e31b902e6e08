// Stands in for the profiler libraries' group of asynchronous data pipes; a marker here.
namespace JetBrains.Common.Util.DataPipes;

public sealed class AsyncDataControllerGroup : IAsyncDataControllerGroup
{
}
