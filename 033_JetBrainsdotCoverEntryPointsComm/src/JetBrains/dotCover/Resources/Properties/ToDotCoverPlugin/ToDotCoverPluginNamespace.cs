// Holds the namespace JetBrains.dotCover.Resources.Properties.ToDotCoverPlugin, which the entry points import without taking a type from it.
namespace JetBrains.dotCover.Resources.Properties.ToDotCoverPlugin
{
  public static class ToDotCoverPluginNamespace
  {
  }
}
