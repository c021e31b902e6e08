// Stands in for the namespace JetBrains.Platform.RdFramework.ApplicationLifetimes of the protocol framework, which callers import; none of its types are called.
namespace JetBrains.Platform.RdFramework.ApplicationLifetimes
{
  internal static class NamespaceAnchor
  {
  }
}
