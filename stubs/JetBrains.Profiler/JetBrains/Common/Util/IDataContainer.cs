// Stands in for the profiler libraries' holder of a piece of data.
namespace JetBrains.Common.Util;

public interface IDataContainer<out T>
{
  T Data { get; }
}
