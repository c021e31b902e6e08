// Stands in for the namespace JetBrains.Platform.Core.Win32 of the IDE platform, which callers import; none of its types are called.
namespace JetBrains.Platform.Core.Win32
{
  internal static class NamespaceAnchor
  {
  }
}
