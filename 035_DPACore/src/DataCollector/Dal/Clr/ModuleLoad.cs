/*
 * Describes one loaded managed module as an immutable value: an integer index, two path strings
 * and an EngineType, each set once by the constructor or an init accessor. Equality, hashing, text
 * output and deconstruction all cover the same four fields in the same order. Two loads are
 * therefore equal only when the index, both paths and the engine all match.
 */
namespace DPA.Core.DataCollector.Dal.Clr;

using System;

public readonly struct ModuleLoad : IEquatable<ModuleLoad>
{
    private readonly int _managedModuleIndex;
    private readonly string _ilPath;
    private readonly string _managedPdbBuildPath;
    private readonly EngineType _engine;

    public ModuleLoad(int ManagedModuleIndex, string IlPath, string ManagedPdbBuildPath, EngineType Engine)
    {
        _managedModuleIndex = ManagedModuleIndex;
        _ilPath = IlPath;
        _managedPdbBuildPath = ManagedPdbBuildPath;
        _engine = Engine;
    }

    public int ManagedModuleIndex
    {
        get => _managedModuleIndex;
        init => _managedModuleIndex = value;
    }

    public string IlPath
    {
        get => _ilPath;
        init => _ilPath = value;
    }

    public string ManagedPdbBuildPath
    {
        get => _managedPdbBuildPath;
        init => _managedPdbBuildPath = value;
    }

    public EngineType Engine
    {
        get => _engine;
        init => _engine = value;
    }

    /// <summary>
    /// For index 2 this yields text of the form ModuleLoad { ManagedModuleIndex = 2, IlPath = ...,
    /// ManagedPdbBuildPath = ..., Engine = ... }. PrintMembers always returns true, so the space
    /// before the closing brace is always written.
    /// </summary>
    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        builder.Append("ModuleLoad");
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// A null path appends nothing, leaving an empty value after its equals sign. Engine is written
    /// through its own ToString.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("ManagedModuleIndex = ");
        builder.Append(ManagedModuleIndex.ToString());
        builder.Append(", IlPath = ");
        builder.Append(IlPath);
        builder.Append(", ManagedPdbBuildPath = ");
        builder.Append(ManagedPdbBuildPath);
        builder.Append(", Engine = ");
        builder.Append(Engine.ToString());
        return true;
    }

    public static bool operator !=(ModuleLoad left, ModuleLoad right)
    {
        return !(left == right);
    }

    public static bool operator ==(ModuleLoad left, ModuleLoad right)
    {
        return left.Equals(right);
    }

    /// <summary>
    /// Folds the four field hashes in order using the multiplier -1521134295. A null path
    /// contributes zero, and path hashes on .NET Core differ between process runs.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(_managedModuleIndex) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_ilPath);
        var equalityComparer = System.Collections.Generic.EqualityComparer<string>.Default;
        return (hash * -1521134295 + equalityComparer.GetHashCode(_managedPdbBuildPath)) * -1521134295 + System.Collections.Generic.EqualityComparer<EngineType>.Default.GetHashCode(_engine);
    }

    public override bool Equals(object? obj)
    {
        return obj is ModuleLoad && Equals((ModuleLoad)obj);
    }

    /// <summary>
    /// Paths compare ordinally and case-sensitively. Two spellings of one file that differ only in
    /// letter case or separators make the loads unequal.
    /// </summary>
    public bool Equals(ModuleLoad other)
    {
        return System.Collections.Generic.EqualityComparer<int>.Default.Equals(_managedModuleIndex, other._managedModuleIndex) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(_ilPath, other._ilPath) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(_managedPdbBuildPath, other._managedPdbBuildPath) && System.Collections.Generic.EqualityComparer<EngineType>.Default.Equals(_engine, other._engine);
    }

    public void Deconstruct(out int ManagedModuleIndex, out string IlPath, out string ManagedPdbBuildPath, out EngineType Engine)
    {
        ManagedModuleIndex = this.ManagedModuleIndex;
        IlPath = this.IlPath;
        ManagedPdbBuildPath = this.ManagedPdbBuildPath;
        Engine = this.Engine;
    }
}
