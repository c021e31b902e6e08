// Stands in for the profiler libraries' group of asynchronous data pipes updated together; a marker here.
namespace JetBrains.Common.Util.DataPipes;

public interface IAsyncDataControllerGroup
{
}
