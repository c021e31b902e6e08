// Stands in for the namespace JetBrains.Util.Diagnostics of the platform's utility library, which callers import; none of its types are called.
namespace JetBrains.Util.Diagnostics
{
  internal static class NamespaceAnchor
  {
  }
}
