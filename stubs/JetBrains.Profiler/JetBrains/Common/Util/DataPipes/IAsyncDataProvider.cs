// Stands in for the profiler libraries' asynchronous data pipe; here values reach subscribers on the thread that sets them.
namespace JetBrains.Common.Util.DataPipes;

public interface IAsyncDataProvider<out T> : IDataProvider<T>
{
}
