// Stands in for the platform's namespace JetBrains.Application.UI.Extensions, which the designer imports.
namespace JetBrains.Application.UI.Extensions
{
  internal static class NamespaceAnchor
  {
  }
}
