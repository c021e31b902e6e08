/*
 * Identifies an issue by a long packed into an eight-byte explicit-layout struct, with value
 * equality, ordering by the raw number, -1 as the Empty sentinel, and a marshaller that
 * round-trips the bare long.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Model.Id
{
  // Id is highly used as they are members of each internal issue and reflect on memory
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct IssueId : IEquatable<IssueId>, IId
  {
    /// <summary>
    /// Only -1 counts as empty; default(IssueId) holds 0 and reports IsEmpty as false.
    /// </summary>
    public static readonly IssueId Empty = new IssueId(-1);

    [FieldOffset(0)]
    private readonly long myValue;

    public const int Size = sizeof(long);

    public IssueId(long value)
    {
      myValue = value;
    }

    public bool Equals(IssueId other)
    {
      return myValue == other.myValue;
    }

    public override bool Equals(object obj)
    {
      return obj is not null && obj is IssueId other && Equals(other);
    }

    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(IssueId left, IssueId right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(IssueId left, IssueId right)
    {
      return !left.Equals(right);
    }

    /// <summary>
    /// Ordering compares the raw longs, so Empty (-1) sorts before every id of 0 or more; there is
    /// no &lt;= or &gt;= operator.
    /// </summary>
    public static bool operator <(IssueId left, IssueId right)
    {
      return left.myValue < right.myValue;
    }

    public static bool operator >(IssueId left, IssueId right)
    {
      return left.myValue > right.myValue;
    }

    public override string ToString()
    {
      return myValue.ToString();
    }

    public bool IsEmpty => myValue == Empty.myValue;

    /// <summary>
    /// Marshal writes value.myValue through LongMarshaller and Unmarshal wraps the long it reads,
    /// so a written IssueId 42 reads back as IssueId 42.
    /// </summary>
    public static IUnsafeMarshaller<IssueId> UnsafeMarshaller = new IssueIdUnsafeMarshaller();

    private class IssueIdUnsafeMarshaller : IUnsafeMarshaller<IssueId>
    {
      public void Marshal(JetBrains.Serialization.UnsafeWriter writer, IssueId value)
      {
        UnsafeMarshallers.LongMarshaller.Marshal(writer, value.myValue);
      }

      public IssueId Unmarshal(JetBrains.Serialization.UnsafeReader reader)
      {
        return new IssueId(UnsafeMarshallers.LongMarshaller.Unmarshal(reader));
      }
    }
  }
}
