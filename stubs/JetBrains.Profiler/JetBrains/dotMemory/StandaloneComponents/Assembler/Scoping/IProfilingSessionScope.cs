// Stands in for the memory profiler's scope of one profiling session.
namespace JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping
{
  public interface IProfilingSessionScope
  {
    T Create<T>();
  }
}
