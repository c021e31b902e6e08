/*
 * Wraps a stack trace's id, a long, in a type of its own, apart from frame ids and the other
 * kinds. Comparison, hashing and ToString go through that long, and the nested marshaller writes
 * and reads just it.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Model.Id
{
  // Id is highly used as they are members of each internal issue and reflect on memory
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct StackTraceId : IId, IEquatable<StackTraceId>
  {
    /// <summary>
    /// Empty is -1. default(StackTraceId) holds 0, which counts as a real id, not as Empty.
    /// </summary>
    public static readonly StackTraceId Empty = new StackTraceId(-1);

    [FieldOffset(0)]
    private readonly long myValue;

    public const int Size = sizeof(long);

    public StackTraceId(long value)
    {
      myValue = value;
    }


    public bool Equals(StackTraceId other)
    {
      return myValue == other.myValue;
    }

    /// <summary>
    /// Fails for null and for any boxed value that isn't a StackTraceId, e.g. a boxed
    /// StackFrameId(3) against StackTraceId(3).
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is not null && obj is StackTraceId other && Equals(other);
    }

    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(StackTraceId left, StackTraceId right)
    {
      return left.Equals(right);
    }

    /// <summary>
    /// Negates Equals, so != is exactly not ==.
    /// </summary>
    public static bool operator !=(StackTraceId left, StackTraceId right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return myValue.ToString();
    }

    /// <summary>
    /// Compared with Empty's -1, so new StackTraceId(0) is not empty.
    /// </summary>
    public bool IsEmpty => myValue == Empty.myValue;

    public static IUnsafeMarshaller<StackTraceId> UnsafeMarshaller = new StackTraceIdUnsafeMarshaller();

    private class StackTraceIdUnsafeMarshaller : IUnsafeMarshaller<StackTraceId>
    {
      public void Marshal(JetBrains.Serialization.UnsafeWriter writer, StackTraceId value)
      {
        // Only the long is written; reading it back gives an equal StackTraceId.
        UnsafeMarshallers.LongMarshaller.Marshal(writer, value.myValue);
      }

      public StackTraceId Unmarshal(JetBrains.Serialization.UnsafeReader reader)
      {
        return new StackTraceId(UnsafeMarshallers.LongMarshaller.Unmarshal(reader));
      }
    }
  }
}
