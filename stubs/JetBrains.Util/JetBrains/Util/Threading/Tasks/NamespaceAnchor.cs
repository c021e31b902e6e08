// Stands in for a namespace of the platform's utilities that part 015 imports without taking a type from it.
namespace JetBrains.Util.Threading.Tasks
{
  internal static class NamespaceAnchor
  {
  }
}
