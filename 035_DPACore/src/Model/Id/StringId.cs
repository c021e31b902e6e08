/*
 * Gives string ids their own type over a single long, so a string id can't stand in for another id
 * kind. Equality, the operators, hash and text all use that long, and the nested marshaller stores
 * only it.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Model.Id
{
  // Id is highly used as they are members of each internal issue and reflect on memory
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct StringId : IId, IEquatable<StringId>
  {
    /// <summary>
    /// Empty is -1. default(StringId) holds 0, which counts as a real id, not as Empty.
    /// </summary>
    public static readonly StringId Empty = new StringId(-1);

    /// <summary>
    /// The sole field, at offset 0; the struct is exactly Size bytes, one long.
    /// </summary>
    [FieldOffset(0)]
    private readonly long myValue;

    public const int Size = sizeof(long);

    public StringId(long value)
    {
      myValue = value;
    }


    public bool Equals(StringId other)
    {
      return myValue == other.myValue;
    }

    public override bool Equals(object obj)
    {
      // Matches only a boxed StringId holding the same long; other types and null give false.
      return obj is not null && obj is StringId other && Equals(other);
    }

    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(StringId left, StringId right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(StringId left, StringId right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return myValue.ToString();
    }

    /// <summary>
    /// True only when the long is -1, the value Empty holds.
    /// </summary>
    public bool IsEmpty => myValue == Empty.myValue;

    public static IUnsafeMarshaller<StringId> UnsafeMarshaller = new StringIdUnsafeMarshaller();

    private class StringIdUnsafeMarshaller : IUnsafeMarshaller<StringId>
    {
      public void Marshal(JetBrains.Serialization.UnsafeWriter writer, StringId value)
      {
        UnsafeMarshallers.LongMarshaller.Marshal(writer, value.myValue);
      }

      public StringId Unmarshal(JetBrains.Serialization.UnsafeReader reader)
      {
        // Restores a StringId from the long Marshal wrote, so a round trip keeps it equal.
        return new StringId(UnsafeMarshallers.LongMarshaller.Unmarshal(reader));
      }
    }
  }
}
