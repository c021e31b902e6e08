/*
 * Wraps an unsigned handle number with value equality, where 0 is the null handle.
 */
using System;

namespace Microsoft.DotNet.DesignTools.Protocol;

public readonly struct ObjectId : IEquatable<ObjectId>
{
    public static ObjectId Null => new ObjectId(0);

    public uint Id { get; }

    public bool IsNull => Id == 0U;

    public ObjectId(int objectId) : this((uint)objectId)
    {
    }

    public ObjectId(uint id)
    {
        this.Id = id;
    }

    public override bool Equals(object obj)
    {
        // Only a boxed ObjectId can be equal; any other object, null included, gives false.
        return obj is ObjectId && this.Equals((ObjectId)obj);
    }

    public bool Equals(ObjectId other) => Id == other.Id;

    public override int GetHashCode()
	{
		return HashCode.Combine(Id);
	}

	public static bool operator ==(ObjectId left, ObjectId right)
    {
        return left.Id == right.Id;
    }

    public static bool operator !=(ObjectId left, ObjectId right)
    {
        return left.Id != right.Id;
    }

    public override string ToString()
    {
        // For example, id 7 prints as Handle_7.
        return $"Handle_{Id}";
    }
}
