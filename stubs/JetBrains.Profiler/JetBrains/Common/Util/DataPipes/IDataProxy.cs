// Stands in for the profiler libraries' data pipe whose source can be swapped while subscribers stay.
namespace JetBrains.Common.Util.DataPipes;

public interface IDataProxy<T> : IDataProvider<T>
{
  IDataProvider<T> Source { get; set; }
}
