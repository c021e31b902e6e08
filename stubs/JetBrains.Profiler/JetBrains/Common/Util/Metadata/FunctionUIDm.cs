// Stand-in for the profiler's identity of a function in a snapshot.
namespace JetBrains.Common.Util.Metadata
{
  public readonly struct FunctionUIDm
  {
  }
}
