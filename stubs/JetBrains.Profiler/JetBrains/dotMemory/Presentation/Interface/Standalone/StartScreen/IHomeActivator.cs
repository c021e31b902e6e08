// Stands in for the memory profiler's activator of its home screen.
namespace JetBrains.dotMemory.Presentation.Interface.Standalone.StartScreen
{
  public interface IHomeActivator
  {
  }
}
