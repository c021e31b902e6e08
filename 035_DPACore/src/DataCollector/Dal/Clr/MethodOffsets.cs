/*
 * Pairs a managed method index with two arrays of integer offsets as an immutable value. The
 * struct keeps the array references it receives, so a caller's later writes into those arrays show
 * through IlOffsets and NativeOffsets. Equality and hashing see array identity, not array
 * contents.
 */
namespace DPA.Core.DataCollector.Dal.Clr;

using System;
using System.Linq;

public readonly struct MethodOffsets : IEquatable<MethodOffsets>
{
    private readonly int _managedMethodIndex;
    private readonly int[] _ilOffsets;
    private readonly int[] _nativeOffsets;

    /// <summary>
    /// Stores the given arrays without copying them and without checking that their lengths agree.
    /// </summary>
    public MethodOffsets(int ManagedMethodIndex, int[] IlOffsets, int[] NativeOffsets)
    {
        _managedMethodIndex = ManagedMethodIndex;
        _ilOffsets = IlOffsets;
        _nativeOffsets = NativeOffsets;
    }

    public int ManagedMethodIndex
    {
        get => _managedMethodIndex;
        init => _managedMethodIndex = value;
    }

    public int[] IlOffsets
    {
        get => _ilOffsets;
        init => _ilOffsets = value;
    }

    public int[] NativeOffsets
    {
        get => _nativeOffsets;
        init => _nativeOffsets = value;
    }

    /// <summary>
    /// Joins each array with comma separators. Index 3 with IlOffsets {0, 5} and NativeOffsets {0,
    /// 12} prints as MethodOffsets{ManagedMethodIndex: 3, IlOffsets: 0, 5, NativeOffsets: 0, 12}. A
    /// null array, as in default(MethodOffsets), makes Select throw ArgumentNullException.
    /// </summary>
    public override string ToString()
    {
        return $"MethodOffsets{{{"ManagedMethodIndex"}: {ManagedMethodIndex}, {"IlOffsets"}: {string.Join(", ", IlOffsets.Select(a => a.ToString()))}, {"NativeOffsets"}: {string.Join(", ", NativeOffsets.Select(a => a.ToString()))}}}";
    }

    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("ManagedMethodIndex = ");
        builder.Append(ManagedMethodIndex.ToString());
        builder.Append(", IlOffsets = ");
        builder.Append(IlOffsets);
        builder.Append(", NativeOffsets = ");
        builder.Append(NativeOffsets);
        return true;
    }

    public static bool operator !=(MethodOffsets left, MethodOffsets right)
    {
        return !(left == right);
    }

    public static bool operator ==(MethodOffsets left, MethodOffsets right)
    {
        return left.Equals(right);
    }

    public override int GetHashCode()
    {
        int hash = System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(_managedMethodIndex) * -1521134295 + System.Collections.Generic.EqualityComparer<int[]>.Default.GetHashCode(_ilOffsets);
        var equalityComparer = System.Collections.Generic.EqualityComparer<int[]>.Default;
        return hash * -1521134295 + equalityComparer.GetHashCode(_nativeOffsets);
    }

    public override bool Equals(object? obj)
    {
        return obj is MethodOffsets && Equals((MethodOffsets)obj);
    }

    /// <summary>
    /// Two values built from equal but separate arrays compare unequal, because the default
    /// comparer for int[] tests reference identity. GetHashCode likewise hashes the array objects,
    /// and a null array hashes to zero.
    /// </summary>
    public bool Equals(MethodOffsets other)
    {
        return System.Collections.Generic.EqualityComparer<int>.Default.Equals(_managedMethodIndex, other._managedMethodIndex) && System.Collections.Generic.EqualityComparer<int[]>.Default.Equals(_ilOffsets, other._ilOffsets) && System.Collections.Generic.EqualityComparer<int[]>.Default.Equals(_nativeOffsets, other._nativeOffsets);
    }

    public void Deconstruct(out int ManagedMethodIndex, out int[] IlOffsets, out int[] NativeOffsets)
    {
        ManagedMethodIndex = this.ManagedMethodIndex;
        IlOffsets = this.IlOffsets;
        NativeOffsets = this.NativeOffsets;
    }
}
