/*
 * Gives sequence point ids a distinct type over one long, so they can't be handed where other id
 * kinds belong. Everything the struct does, comparing, hashing, printing and marshalling, works on
 * that single long.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Model.Id
{
  // Id is highly used as they are members of each internal issue and reflect on memory
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SequencePointId : IId, IEquatable<SequencePointId>
  {
    /// <summary>
    /// Empty is -1. default(SequencePointId) holds 0, which counts as a real id, not as Empty.
    /// </summary>
    public static readonly SequencePointId Empty = new SequencePointId(-1);

    /// <summary>
    /// The only field; explicit layout and Size keep each id to the size of one long.
    /// </summary>
    [FieldOffset(0)]
    private readonly long myValue;

    public const int Size = sizeof(long);

    public SequencePointId(long value)
    {
      myValue = value;
    }


    public bool Equals(SequencePointId other)
    {
      return myValue == other.myValue;
    }

    /// <summary>
    /// Only a boxed SequencePointId with the same long matches; null and boxed values of other
    /// types give false.
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is not null && obj is SequencePointId other && Equals(other);
    }

    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(SequencePointId left, SequencePointId right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(SequencePointId left, SequencePointId right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return myValue.ToString();
    }

    /// <summary>
    /// Checks against Empty's -1, so only new SequencePointId(-1) or Empty itself report true.
    /// </summary>
    public bool IsEmpty => myValue == Empty.myValue;

    public static IUnsafeMarshaller<SequencePointId> UnsafeMarshaller = new SequencePointIdUnsafeMarshaller();

    private class SequencePointIdUnsafeMarshaller : IUnsafeMarshaller<SequencePointId>
    {
      public void Marshal(JetBrains.Serialization.UnsafeWriter writer, SequencePointId value)
      {
        // The marshalled form is the bare long with nothing added, so a round trip gives back an
        // equal id.
        UnsafeMarshallers.LongMarshaller.Marshal(writer, value.myValue);
      }

      public SequencePointId Unmarshal(JetBrains.Serialization.UnsafeReader reader)
      {
        return new SequencePointId(UnsafeMarshallers.LongMarshaller.Unmarshal(reader));
      }
    }
  }
}
