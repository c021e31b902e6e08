// Stands in for a namespace of the host platform that the DPA filtering options page imports without taking a type from it.
namespace JetBrains.IDE.UI.Components
{
  internal static class NamespaceAnchor
  {
  }
}
