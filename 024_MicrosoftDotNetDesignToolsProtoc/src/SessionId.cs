/*
 * Identifies a session by an unsigned number, where 0 means null, plus an optional process id.
 * Equals and GetHashCode treat a missing process id as matching any process id, while the == and
 * != operators require both process ids to be identical, missing ones included.
 */
using System;

namespace Microsoft.DotNet.DesignTools.Protocol;

public readonly struct SessionId : IEquatable<SessionId>
{
    public static SessionId Null => new SessionId(0);

    /// <summary>
    /// Zero is the same value as Null, id 0 with no process id.
    /// </summary>
    public static SessionId Zero => Null;

    public int? ProcessId { get; }

    public uint Id { get; }

    public bool IsNull => Id == 0U;

    /// <summary>A session id as the pipe carries it in nested data: its number as text.</summary>
    public SessionId(string sessionId) : this(uint.Parse(sessionId))
    {
    }

    public SessionId(uint id, int? processId = default)
    {
        this.Id = id;
        this.ProcessId = processId;
    }

    public override bool Equals(object obj)
    {
        return obj is SessionId && this.Equals((SessionId)obj);
    }

    /// <summary>
    /// Ids must match; process ids count only when both are set, so (5, 12) equals (5, no process)
    /// but not (5, 13).
    /// </summary>
    public bool Equals(SessionId other)
    {
        if (this.Id == other.Id)
        {
            if (this.ProcessId is { } processId0 && other.ProcessId is { } processId1)
            {
                return processId0 == processId1;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only Id is hashed, because Equals can treat values with different or missing process ids as
    /// equal.
    /// </summary>
    public override int GetHashCode()
	{
		var hashCode = new HashCode();
		hashCode.Add(Id);
		return hashCode.ToHashCode();
	}

    public override string ToString()
    {
        if (this.ProcessId is { } processId)
        {
            // For example, id 5 with process 12 prints as Session_5*12, and without a process id
            // as Session_5.
            return $"Session_{Id}*{processId}";
        }
        return $"Session_{Id}";
    }

    /// <summary>
    /// Both process ids must match here, null included, so (5, 12) == (5, no process) is false even
    /// though Equals returns true.
    /// </summary>
    public static bool operator ==(SessionId left, SessionId right)
    {
        return left.Id == right.Id && left.ProcessId == right.ProcessId;
    }

    public static bool operator !=(SessionId left, SessionId right)
    {
        return left.Id != right.Id || left.ProcessId != right.ProcessId;
    }
}
