// Stands in for the profiler libraries' time measured under a call tree node, in milliseconds.
namespace JetBrains.DotTrace.DataStructures.CallTree;

public readonly record struct TimePayload(double Value) : ICallTreePayload<TimePayload>
{
  public override string ToString() => $"{Value:0} ms";
}
