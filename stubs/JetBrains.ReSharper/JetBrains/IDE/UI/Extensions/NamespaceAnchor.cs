// Stands in for the namespace JetBrains.IDE.UI.Extensions of the IDE's UI library, which callers import; none of its types are called yet.
namespace JetBrains.IDE.UI.Extensions
{
  internal static class NamespaceAnchor
  {
  }
}
