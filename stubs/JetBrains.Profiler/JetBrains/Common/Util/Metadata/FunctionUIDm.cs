// Stand-in for the profiler's identity of a function in a snapshot.
namespace JetBrains.Common.Util.Metadata
{
  public readonly struct FunctionUIDm
  {
    public FunctionUIDm(ulong id) => Id = id;

    /// <summary>The identity of a function of the given kind by its number (the module is not part of it here).</summary>
    public static FunctionUIDm Create(FunctionType type, ulong id, ulong module) => new FunctionUIDm(id);

    /// <summary>The root that merges all calls: no one function.</summary>
    public static FunctionUIDm AllCalls { get; } = new FunctionUIDm(0);

    /// <summary>The function's number in its snapshot; 0 for no function.</summary>
    public ulong Id { get; }

    public override string ToString() => $"#{Id}";
  }
}
