// Stands in for the profiler libraries' asynchronous data pipe whose value the owner sets.
namespace JetBrains.Common.Util.DataPipes;

public interface IAsyncDataController<T> : IAsyncDataProvider<T>, IDataController<T>
{
}
