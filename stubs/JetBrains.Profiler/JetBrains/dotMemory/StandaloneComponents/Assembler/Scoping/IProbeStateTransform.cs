// Stands in for the memory profiler's mapping of a probe's state to what its UI shows.
namespace JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping
{
  public interface IProbeStateTransform
  {
  }
}
