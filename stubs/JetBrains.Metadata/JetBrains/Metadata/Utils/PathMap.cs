// Stand-in for the host metadata reader's compiler path map of a project output.
namespace JetBrains.Metadata.Utils
{
  public readonly struct PathMap
  {
  }
}
