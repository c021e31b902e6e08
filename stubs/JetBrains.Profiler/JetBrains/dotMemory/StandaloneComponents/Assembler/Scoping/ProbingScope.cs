// Stands in for the memory profiler's scope of probing a running process.
namespace JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping
{
  public class ProbingScope
  {
    public delegate void ShowFloatingProfilingControllerForProfilingSession(object profilingSession);
  }
}
