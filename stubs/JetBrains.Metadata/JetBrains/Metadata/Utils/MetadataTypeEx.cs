// Stand-in for the host metadata reader's checks on a type reference by its name.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Utils
{
  public static class MetadataTypeEx
  {
    public static bool IsVoid(this IMetadataType type) => type?.FullName == "System.Void";
  }
}
