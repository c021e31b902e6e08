using System;
using System.Runtime.InteropServices;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Model.Id
{
  // Id is highly used as they are members of each internal issue and reflect on memory
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SessionId : IId, IEquatable<SessionId>
  {
    /// <summary>
    /// Empty is -1. default(SessionId) holds 0, which counts as a real id, not as Empty.
    /// </summary>
    public static readonly SessionId Empty = new SessionId(-1);

    [FieldOffset(0)]
    private readonly long myValue;

    /// <summary>
    /// Explicit layout with this size keeps the struct at exactly 8 bytes, like a bare long.
    /// </summary>
    public const int Size = sizeof(long);

    public SessionId(long value)
    {
      myValue = value;
    }


    public bool Equals(SessionId other)
    {
      return myValue == other.myValue;
    }

    public override bool Equals(object obj)
    {
      return obj is not null && obj is SessionId other && Equals(other);
    }

    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(SessionId left, SessionId right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(SessionId left, SessionId right)
    {
      return !left.Equals(right);
    }

    // Session ids grow with each session, so a larger one is a later session.
    public static bool operator >(SessionId left, SessionId right) => left.myValue > right.myValue;
    public static bool operator <(SessionId left, SessionId right) => left.myValue < right.myValue;

    public override string ToString()
    {
      return myValue.ToString();
    }

    public bool IsEmpty => myValue == Empty.myValue;

    public static IUnsafeMarshaller<SessionId> UnsafeMarshaller = new SessionIdUnsafeMarshaller();

    /// <summary>
    /// Serializes just the raw long; Empty round-trips as -1. Marshal and Unmarshal must stay in
    /// step.
    /// </summary>
    private class SessionIdUnsafeMarshaller : IUnsafeMarshaller<SessionId>
    {
      public void Marshal(JetBrains.Serialization.UnsafeWriter writer, SessionId value)
      {
        UnsafeMarshallers.LongMarshaller.Marshal(writer, value.myValue);
      }

      public SessionId Unmarshal(JetBrains.Serialization.UnsafeReader reader)
      {
        return new SessionId(UnsafeMarshallers.LongMarshaller.Unmarshal(reader));
      }
    }
  }
}
