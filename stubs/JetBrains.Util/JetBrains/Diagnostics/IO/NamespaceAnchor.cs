// Stands in for the namespace JetBrains.Diagnostics.IO of the platform's core library, which callers import; none of its types are called.
namespace JetBrains.Diagnostics.IO
{
  internal static class NamespaceAnchor
  {
  }
}
