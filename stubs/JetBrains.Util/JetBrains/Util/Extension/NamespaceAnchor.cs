// Stands in for the platform's namespace JetBrains.Util.Extension, which the designer imports.
namespace JetBrains.Util.Extension
{
  internal static class NamespaceAnchor
  {
  }
}
