/*
 * Identifies a debug interval by a Guid together with its type. The same Guid with a different
 * type is a different id.
 */
using System;

namespace Mono.Debugging.DebugTime.Models
{
  public readonly struct IntervalId
  {
    public IntervalId(Guid id, DebugIntervalType type)
    {
      Id = id;
      Type = type;
    }

    public Guid Id { get; }
    public DebugIntervalType Type { get; }

    public bool Equals(IntervalId other)
    {
      return Id.Equals(other.Id) && Type == other.Type;
    }

    public override bool Equals(object obj)
    {
      return obj is IntervalId other && Equals(other);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // The type's numeric value is mixed into the Guid hash.
        return (Id.GetHashCode() * 397) ^ (int)Type;
      }
    }

    public override string ToString() => $"Id: {Id}, Type: {Type}";
  }
}
