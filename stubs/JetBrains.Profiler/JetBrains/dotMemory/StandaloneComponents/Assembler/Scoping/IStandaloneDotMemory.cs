// Stands in for the memory profiler's standalone application, which its host can shut down.
namespace JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping
{
  public interface IStandaloneDotMemory
  {
    void Shutdown();
  }
}
