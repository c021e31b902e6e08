// Stands in for the namespace JetBrains.Diagnostics.Types of the platform's core library, which callers import; none of its types are called.
namespace JetBrains.Diagnostics.Types
{
  internal static class NamespaceAnchor
  {
  }
}
