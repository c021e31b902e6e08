// Stand-in for the host metadata reader's helpers over type references.
using System.Collections.Generic;
namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataUtil
  {
    /// <summary>The definition a class type refers to; null for arrays, pointers and generic parameters.</summary>
    public static IMetadataTypeInfo GetTypeInfoForMetadataType(this IMetadataType type)
    {
      return (type as IMetadataClassType)?.Type;
    }

    /// <summary>Each generic parameter of the class type's definition with the argument that stands for it.</summary>
    public static IDictionary<IMetadataTypeParameter, IMetadataType> GetSubstitutionDictionary(IMetadataClassType type)
    {
      var result = new Dictionary<IMetadataTypeParameter, IMetadataType>();
      var parameters = type.Type.TypeParameters;
      for (var i = 0; i < parameters.Length && i < type.Arguments.Length; i++)
        result[parameters[i]] = type.Arguments[i];
      return result;
    }
  }
}
