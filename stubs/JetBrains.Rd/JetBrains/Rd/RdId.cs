// Stands in for the protocol framework's RdId: the address of a protocol object; names mixed into a parent id give the same id on both ends.
using System;
using JetBrains.Serialization;

namespace JetBrains.Rd
{
  public readonly struct RdId : IEquatable<RdId>
  {
    public static readonly RdId Nil = new RdId(0);

    public static readonly RdId Root = new RdId(-1);

    public RdId(long value)
    {
      Value = value;
    }

    public long Value { get; }

    public bool IsNil => Value == 0;

    public RdId Mix(string tail)
    {
      unchecked
      {
        var hash = Value == 0 ? 19L : Value;
        foreach (var c in tail)
          hash = hash * 31 + c;
        return new RdId(hash == 0 ? 1 : hash);
      }
    }

    public RdId Mix(long tail) => new RdId(unchecked(Value * 31 + tail));

    public static RdId Read(UnsafeReader reader) => new RdId(reader.ReadLong());

    public void Write(UnsafeWriter writer) => writer.Write(Value);

    public bool Equals(RdId other) => Value == other.Value;

    public override bool Equals(object obj) => obj is RdId other && Equals(other);

    public override int GetHashCode() => Value.GetHashCode();

    public static bool operator ==(RdId left, RdId right) => left.Equals(right);

    public static bool operator !=(RdId left, RdId right) => !left.Equals(right);

    public override string ToString() => Value.ToString();
  }
}
