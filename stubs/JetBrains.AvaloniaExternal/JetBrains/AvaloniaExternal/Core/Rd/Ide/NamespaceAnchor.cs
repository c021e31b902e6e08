// Stands in for the UI host core's IDE protocol helpers namespace, which the host imports.
namespace JetBrains.AvaloniaExternal.Core.Rd.Ide
{
  internal static class NamespaceAnchor
  {
  }
}
