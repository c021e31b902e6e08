/*
 * One end of a debug interval: the interval's id plus a timestamp. Equality and hashing use both.
 */
namespace Mono.Debugging.DebugTime.Models
{
  public readonly struct IntervalBorder
  {
    public IntervalBorder(IntervalId id, long qpc)
    {
      Id = id;
      Qpc = qpc;
    }

    public IntervalId Id { get; }
    public long Qpc { get; }

    public bool Equals(IntervalBorder other)
    {
      return Id.Equals(other.Id) && Qpc == other.Qpc;
    }

    public override bool Equals(object obj)
    {
      return obj is IntervalBorder other && Equals(other);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = Id.GetHashCode();
        // Multiplying by 397 before the XOR keeps equal Id and Qpc hashes from cancelling out.
        hashCode = (hashCode * 397) ^ Qpc.GetHashCode();
        return hashCode;
      }
    }

    public override string ToString() => $"Id: {Id}, Time: {Qpc}";
  }
}
