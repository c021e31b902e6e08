// Stands in for the profiler libraries' measure carried by a call tree node (time, calls).
namespace JetBrains.DotTrace.DataStructures.CallTree;

public interface ICallTreePayload<T> where T : struct, ICallTreePayload<T>
{
  double Value { get; }
}
