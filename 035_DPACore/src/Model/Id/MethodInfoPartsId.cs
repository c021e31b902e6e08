/*
 * Holds a long identifier for method info parts in an eight-byte explicit-layout struct, with
 * equality and hashing on that long, a -1 Empty sentinel, and a nested marshaller that stores it
 * as a plain long.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Model.Id
{
  // Id is highly used as they are members of each internal issue and reflect on memory
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct MethodInfoPartsId : IId, IEquatable<MethodInfoPartsId>
  {
    /// <summary>
    /// Only the value -1 reports IsEmpty; default(MethodInfoPartsId) carries 0 and counts as a real
    /// id.
    /// </summary>
    public static readonly MethodInfoPartsId Empty = new MethodInfoPartsId(-1);

    [FieldOffset(0)]
    private readonly long myValue;

    public const int Size = sizeof(long);

    public MethodInfoPartsId(long value)
    {
      myValue = value;
    }

    public bool Equals(MethodInfoPartsId other)
    {
      return myValue == other.myValue;
    }

    public override bool Equals(object obj)
    {
      return obj is not null && obj is MethodInfoPartsId other && Equals(other);
    }

    /// <summary>
    /// Equal ids give equal hashes because both come from the same long.
    /// </summary>
    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(MethodInfoPartsId left, MethodInfoPartsId right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(MethodInfoPartsId left, MethodInfoPartsId right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return myValue.ToString();
    }

    public bool IsEmpty => myValue == Empty.myValue;

    /// <summary>
    /// Round trip: Marshal writes myValue with LongMarshaller and Unmarshal rebuilds the struct
    /// from the long it reads, so Empty comes back as Empty.
    /// </summary>
    public static IUnsafeMarshaller<MethodInfoPartsId> UnsafeMarshaller = new MethodInfoPartsIdUnsafeMarshaller();

    private class MethodInfoPartsIdUnsafeMarshaller : IUnsafeMarshaller<MethodInfoPartsId>
    {
      public void Marshal(JetBrains.Serialization.UnsafeWriter writer, MethodInfoPartsId value)
      {
        UnsafeMarshallers.LongMarshaller.Marshal(writer, value.myValue);
      }

      public MethodInfoPartsId Unmarshal(JetBrains.Serialization.UnsafeReader reader)
      {
        return new MethodInfoPartsId(UnsafeMarshallers.LongMarshaller.Unmarshal(reader));
      }
    }
  }
}
