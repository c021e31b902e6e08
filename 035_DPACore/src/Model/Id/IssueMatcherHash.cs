/*
 * Wraps one long in a type of its own, so it can't be passed where another id kind is expected.
 * Equality, hashing and text all come from that long alone, and the nested marshaller stores
 * exactly that long.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Model.Id
{
  // Id is highly used as they are members of each internal issue and reflect on memory
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct IssueMatcherHash : IId, IEquatable<IssueMatcherHash>
  {
    /// <summary>
    /// Empty is -1. default(IssueMatcherHash) holds 0, which counts as a real id, not as Empty.
    /// </summary>
    public static readonly IssueMatcherHash Empty = new IssueMatcherHash(-1);

    /// <summary>
    /// This is the whole struct: explicit layout at offset 0 and a Size of a long keep each hash no
    /// bigger than a bare long.
    /// </summary>
    [FieldOffset(0)]
    private readonly long myValue;

    public const int Size = sizeof(long);

    public IssueMatcherHash(long value)
    {
      myValue = value;
    }


    public bool Equals(IssueMatcherHash other)
    {
      return myValue == other.myValue;
    }

    /// <summary>
    /// A boxed id of another type never matches, even with the same number: a boxed ModuleId(5) is
    /// not equal to IssueMatcherHash(5).
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is not null && obj is IssueMatcherHash other && Equals(other);
    }

    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(IssueMatcherHash left, IssueMatcherHash right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(IssueMatcherHash left, IssueMatcherHash right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return myValue.ToString();
    }

    public bool IsEmpty => myValue == Empty.myValue;

    public static IUnsafeMarshaller<IssueMatcherHash> UnsafeMarshaller = new IssueMatcherHashUnsafeMarshaller();

    private class IssueMatcherHashUnsafeMarshaller : IUnsafeMarshaller<IssueMatcherHash>
    {
      public void Marshal(JetBrains.Serialization.UnsafeWriter writer, IssueMatcherHash value)
      {
        // Writes only the long, so unmarshalling that output gives back an equal hash, and a
        // stored -1 reads back as Empty.
        UnsafeMarshallers.LongMarshaller.Marshal(writer, value.myValue);
      }

      public IssueMatcherHash Unmarshal(JetBrains.Serialization.UnsafeReader reader)
      {
        return new IssueMatcherHash(UnsafeMarshallers.LongMarshaller.Unmarshal(reader));
      }
    }
  }
}
