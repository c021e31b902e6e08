// Stands in for the profiler libraries' macro contexts namespace, which part 015's filters panel imports without taking a type from it.
namespace JetBrains.DotTrace.DataStructures.MacroContexts
{
  public static class DataStructuresMacroContextsNamespace
  {
  }
}
