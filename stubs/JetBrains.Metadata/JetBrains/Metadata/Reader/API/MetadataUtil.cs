// Stand-in for the host metadata reader's helpers over type references.
namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataUtil
  {
    /// <summary>The definition a class type refers to; null for arrays, pointers and generic parameters.</summary>
    public static IMetadataTypeInfo GetTypeInfoForMetadataType(this IMetadataType type)
    {
      return (type as IMetadataClassType)?.Type;
    }
  }
}
