// Stands in for the namespace JetBrains.AvaloniaExternal.Core.Startup of the out-of-process UI framework, which the IDE side imports; none of its types are called there.
namespace JetBrains.AvaloniaExternal.Core.Startup
{
  internal static class NamespaceAnchor
  {
  }
}
