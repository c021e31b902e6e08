// Stands in for the memory profiler's factory of the application browser's scope.
namespace JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping
{
  public interface IAppBrowserScopeFactory
  {
    T Create<T>();
  }
}
