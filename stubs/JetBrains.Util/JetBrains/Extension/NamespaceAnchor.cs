// Stands in for the platform's namespace JetBrains.Extension, which the designer imports.
namespace JetBrains.Extension
{
  internal static class NamespaceAnchor
  {
  }
}
