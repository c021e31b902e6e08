/*
 * Identifies a method by a long held in an eight-byte explicit-layout struct, giving value
 * equality, hashing on the long, -1 as the Empty sentinel and a marshaller for UnsafeWriter and
 * UnsafeReader.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Model.Id
{
  // Id is highly used as they are members of each internal issue and reflect on memory
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct MethodId : IId, IEquatable<MethodId>
  {
    /// <summary>
    /// IsEmpty tests against this -1; a default(MethodId) is 0 and is not empty.
    /// </summary>
    public static readonly MethodId Empty = new MethodId(-1);

    [FieldOffset(0)]
    private readonly long myValue;

    public const int Size = sizeof(long);

    public MethodId(long value)
    {
      myValue = value;
    }


    public bool Equals(MethodId other)
    {
      return myValue == other.myValue;
    }

    /// <summary>
    /// Matches only a boxed MethodId; other id structs with an equal number are unequal.
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is not null && obj is MethodId other && Equals(other);
    }

    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(MethodId left, MethodId right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(MethodId left, MethodId right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return myValue.ToString();
    }

    public bool IsEmpty => myValue == Empty.myValue;

    /// <summary>
    /// The serialized form is just the long, written and read through LongMarshaller, so it carries
    /// no type tag and a reader must expect a MethodId at that position.
    /// </summary>
    public static IUnsafeMarshaller<MethodId> UnsafeMarshaller = new MethodIdUnsafeMarshaller();

    private class MethodIdUnsafeMarshaller : IUnsafeMarshaller<MethodId>
    {
      public void Marshal(JetBrains.Serialization.UnsafeWriter writer, MethodId value)
      {
        UnsafeMarshallers.LongMarshaller.Marshal(writer, value.myValue);
      }

      public MethodId Unmarshal(JetBrains.Serialization.UnsafeReader reader)
      {
        return new MethodId(UnsafeMarshallers.LongMarshaller.Unmarshal(reader));
      }
    }
  }
}
