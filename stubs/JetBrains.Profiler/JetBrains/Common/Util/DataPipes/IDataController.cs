// Stands in for the profiler libraries' data pipe whose value the owner sets.
namespace JetBrains.Common.Util.DataPipes;

public interface IDataController<T> : IDataProvider<T>
{
  T Value { get; set; }
}
