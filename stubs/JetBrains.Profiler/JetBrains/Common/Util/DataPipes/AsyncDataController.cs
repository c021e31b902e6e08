// Stands in for the profiler libraries' asynchronous data pipe implementation: a data controller that tells
// subscribers at once.
namespace JetBrains.Common.Util.DataPipes;

public class AsyncDataController<T> : DataController<T>, IAsyncDataController<T>
{
  public AsyncDataController(T value) : base(value)
  {
  }
}
