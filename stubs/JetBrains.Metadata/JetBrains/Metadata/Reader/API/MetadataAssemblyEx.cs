// Stand-in for the host metadata reader's assembly helpers.
using System.Linq;

namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataAssemblyEx
  {
    public static bool HasCustomAttribute(this IMetadataAssembly assembly, string attributeTypeName) =>
      assembly.CustomAttributesTypeNames.Any(n => n.FullName == attributeTypeName);
  }
}
