// Stands in for the namespace JetBrains.IDE.UI.Extensions.Properties of the IDE's UI library, which callers import; none of its types are called.
namespace JetBrains.IDE.UI.Extensions.Properties
{
  internal static class NamespaceAnchor
  {
  }
}
