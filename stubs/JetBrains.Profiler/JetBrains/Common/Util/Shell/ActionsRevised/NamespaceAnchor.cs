// Stands in for a namespace of the profiler libraries that part 008 imports without taking a type from it.
namespace JetBrains.Common.Util.Shell.ActionsRevised
{
  internal static class NamespaceAnchor
  {
  }
}
