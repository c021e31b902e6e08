// Stands in for the namespace JetBrains.StringEx of the platform's utilities, which callers import; none of its types are called.
namespace JetBrains.StringEx
{
  internal static class NamespaceAnchor
  {
  }
}
