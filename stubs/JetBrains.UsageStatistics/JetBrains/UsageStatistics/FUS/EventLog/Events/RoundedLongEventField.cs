// Stands in for the IDE's usage statistics field of a long that is sent rounded up to a power of two, so it tells no exact count.
using System.Numerics;

namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public class RoundedLongEventField : EventField<long>
{
  public RoundedLongEventField(string name, string description) : base(name, description)
  {
  }

  public override EventPair With(long value) => base.With(value <= 0 ? value : (long) BitOperations.RoundUpToPowerOf2((ulong) value));
}
