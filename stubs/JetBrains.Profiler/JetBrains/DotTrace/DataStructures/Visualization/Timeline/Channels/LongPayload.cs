// Stands in for the profiler engine's measured amount of a timeline channel (such as time or count), ordered by size.
using System;

namespace JetBrains.DotTrace.DataStructures.Visualization.Timeline.Channels;

public readonly record struct LongPayload(long Value) : IComparable<LongPayload>
{
  public int CompareTo(LongPayload other) => Value.CompareTo(other.Value);
}
