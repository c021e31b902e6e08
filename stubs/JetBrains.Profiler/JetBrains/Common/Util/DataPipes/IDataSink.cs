// Stands in for the profiler libraries' end of a data pipe that keeps the last value it received.
namespace JetBrains.Common.Util.DataPipes;

public interface IDataSink<out T>
{
  bool HasValue { get; }
  T Value { get; }
}
