// Stands in for the namespace JetBrains.AvaloniaExternal.Backend.Common of the out-of-process UI framework, which callers import; none of its types are called.
namespace JetBrains.AvaloniaExternal.Backend.Common
{
  internal static class NamespaceAnchor
  {
  }
}
