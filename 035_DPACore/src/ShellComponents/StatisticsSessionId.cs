using System;
using System.Runtime.InteropServices;
using DPA.Core.Model.Id;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.ShellComponents
{
  // Id is highly used as they are members of each internal issue and reflect on memory
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct StatisticsSessionId : IId, IEquatable<StatisticsSessionId>
  {
    /// <summary>
    /// Empty is -1. default(StatisticsSessionId) holds 0, which counts as a real id, not as Empty.
    /// </summary>
    public static readonly StatisticsSessionId Empty = new StatisticsSessionId(-1);

    /// <summary>
    /// The id of the no-op statistics session.
    /// </summary>
    public static readonly StatisticsSessionId Null = Empty;

    [FieldOffset(0)]
    private readonly long myValue;

    /// <summary>
    /// Explicit layout with this size keeps the struct at exactly 8 bytes, like a bare long.
    /// </summary>
    public const int Size = sizeof(long);

    public StatisticsSessionId(long value)
    {
      myValue = value;
    }


    public bool Equals(StatisticsSessionId other)
    {
      return myValue == other.myValue;
    }

    public override bool Equals(object obj)
    {
      return obj is not null && obj is StatisticsSessionId other && Equals(other);
    }

    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(StatisticsSessionId left, StatisticsSessionId right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(StatisticsSessionId left, StatisticsSessionId right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return myValue.ToString();
    }

    public bool IsEmpty => myValue == Empty.myValue;

    /// <summary>
    /// The id as usage statistics events carry it, joining the events of one session.
    /// </summary>
    public int ActivityId => (int) myValue;

    public static IUnsafeMarshaller<StatisticsSessionId> UnsafeMarshaller = new StatisticsSessionIdUnsafeMarshaller();

    /// <summary>
    /// Serializes just the raw long; Empty round-trips as -1. Marshal and Unmarshal must stay in
    /// step.
    /// </summary>
    private class StatisticsSessionIdUnsafeMarshaller : IUnsafeMarshaller<StatisticsSessionId>
    {
      public void Marshal(JetBrains.Serialization.UnsafeWriter writer, StatisticsSessionId value)
      {
        UnsafeMarshallers.LongMarshaller.Marshal(writer, value.myValue);
      }

      public StatisticsSessionId Unmarshal(JetBrains.Serialization.UnsafeReader reader)
      {
        return new StatisticsSessionId(UnsafeMarshallers.LongMarshaller.Unmarshal(reader));
      }
    }
  }
}
