// Stand-in for the profiler's packed function identity: the function's index in its low 32 bits.
namespace JetBrains.Common.Util.Metadata
{
  public readonly struct FunctionUID
  {
    private FunctionUID(ulong value) => Value = value;

    public ulong Value { get; }

    public uint Index => (uint) Value;

    public static FunctionUID Create(ulong value) => new FunctionUID(value);
  }
}
