// Stands in for the namespace JetBrains.Platform.Ide of the IDE platform, which callers import; none of its types are called.
namespace JetBrains.Platform.Ide
{
  internal static class NamespaceAnchor
  {
  }
}
