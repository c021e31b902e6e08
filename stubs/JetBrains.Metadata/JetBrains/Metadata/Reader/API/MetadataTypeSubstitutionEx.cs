// Stand-in for the host metadata reader's generic substitution: a type parameter is replaced by its argument.
using System.Collections.Generic;

namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataTypeSubstitutionEx
  {
    /// <summary>The type with its generic parameter replaced by the argument the substitution gives; other types stay.</summary>
    public static IMetadataType SubstituteGenericArguments(this IMetadataType type, IDictionary<IMetadataTypeParameter, IMetadataType> substitution) =>
      type is IMetadataTypeParameter parameter && substitution != null && substitution.TryGetValue(parameter, out var argument) ? argument : type;
  }
}
