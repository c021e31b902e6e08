// Stands in for a namespace of the IDE backend that part 015 imports without taking a type from it.
namespace JetBrains.RdBackend.Common.Features.Actions.AsyncActions
{
  internal static class NamespaceAnchor
  {
  }
}
