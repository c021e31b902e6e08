// Stands in for the UI host core's protocol helpers namespace, which the host imports.
namespace JetBrains.AvaloniaExternal.Core.Rd
{
  internal static class NamespaceAnchor
  {
  }
}
