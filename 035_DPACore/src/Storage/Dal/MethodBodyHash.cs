/*
 * Wraps one long as a method body hash with value equality, a -1 Empty sentinel and a marshaller
 * that stores the hash as a plain long in the persistent maps. Equality, hashing, ToString and
 * IsEmpty all read the single field, so two hashes holding the same long are interchangeable as
 * map keys or values.
 */
using System;
using System.Runtime.InteropServices;
using DPA.Core.Model.Id;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Storage.Dal
{
  // Id is highly used as they are members of each internal issue and reflect on memory
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct MethodBodyHash : IId, IEquatable<MethodBodyHash>
  {
    /// <summary>
    /// Empty is -1. default(MethodBodyHash) holds 0, which counts as a real id, not as Empty.
    /// </summary>
    public static readonly MethodBodyHash Empty = new MethodBodyHash(-1);

    /// <summary>
    /// The explicit layout puts the one field at offset 0, and Size equals sizeof(long), so the
    /// struct is exactly eight bytes, the same width its marshaller writes.
    /// </summary>
    [FieldOffset(0)]
    private readonly long myValue;

    public const int Size = sizeof(long);

    public MethodBodyHash(long value)
    {
      myValue = value;
    }


    public bool Equals(MethodBodyHash other)
    {
      return myValue == other.myValue;
    }

    public override bool Equals(object obj)
    {
      // A boxed comparison matches only another MethodBodyHash, so a boxed long with the same
      // value returns false.
      return obj is not null && obj is MethodBodyHash other && Equals(other);
    }

    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(MethodBodyHash left, MethodBodyHash right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(MethodBodyHash left, MethodBodyHash right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return myValue.ToString();
    }

    /// <summary>
    /// This compares with Empty's field, so only -1 counts as empty; 0 and every other value,
    /// negative ones included, are real hashes.
    /// </summary>
    public bool IsEmpty => myValue == Empty.myValue;

    /// <summary>
    /// The marshaller writes and reads the raw long, so a stored hash, Empty included, round-trips
    /// to an equal value.
    /// </summary>
    public static IUnsafeMarshaller<MethodBodyHash> UnsafeMarshaller = new MethodBodyHashUnsafeMarshaller();

    private class MethodBodyHashUnsafeMarshaller : IUnsafeMarshaller<MethodBodyHash>
    {
      public void Marshal(JetBrains.Serialization.UnsafeWriter writer, MethodBodyHash value)
      {
        UnsafeMarshallers.LongMarshaller.Marshal(writer, value.myValue);
      }

      public MethodBodyHash Unmarshal(JetBrains.Serialization.UnsafeReader reader)
      {
        return new MethodBodyHash(UnsafeMarshallers.LongMarshaller.Unmarshal(reader));
      }
    }
  }
}
