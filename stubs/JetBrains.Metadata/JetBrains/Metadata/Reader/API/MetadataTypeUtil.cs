// Stand-in for the host metadata reader's helpers that substitute and compare type references.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataTypeUtil
  {
    public static IMetadataType SubstituteGenericArguments(IMetadataType type, IDictionary<IMetadataTypeParameter, IMetadataType> substitution) =>
      type.SubstituteGenericArguments(substitution);

    /// <summary>Same shape, same names and equal arguments or element types, all the way down.</summary>
    public static bool IsEqualTo(this IMetadataType type, IMetadataType other)
    {
      if (ReferenceEquals(type, other)) return true;
      if (type == null || other == null || type.FullName != other.FullName) return false;
      return (type, other) switch
      {
        (IMetadataClassType a, IMetadataClassType b) => a.Arguments.Length == b.Arguments.Length && a.Arguments.Zip(b.Arguments, (x, y) => x.IsEqualTo(y)).All(equal => equal),
        (IMetadataArrayType a, IMetadataArrayType b) => a.Rank == b.Rank && a.ElementType.IsEqualTo(b.ElementType),
        (IMetadataPointerType a, IMetadataPointerType b) => a.Type.IsEqualTo(b.Type),
        (IMetadataReferenceType a, IMetadataReferenceType b) => a.Type.IsEqualTo(b.Type),
        (IMetadataTypeParameter a, IMetadataTypeParameter b) => a.Index == b.Index && a.Kind == b.Kind,
        _ => false
      };
    }

    /// <summary>Booleans, characters, integers and floating-point numbers: values shown as they are.</summary>
    public static bool IsSimplePrimitive(this ElementType type) =>
      type is ElementType.Boolean or ElementType.Char or >= ElementType.I1 and <= ElementType.R8 or ElementType.I or ElementType.U;

    /// <summary>The base class of a class type's definition; null for other types and for one without a base.</summary>
    public static IMetadataType GetBaseType(IMetadataType type) => (type as IMetadataClassType)?.Type?.Base;

    /// <summary>Whether the other type is this one, or derives from it or implements it through its bases.</summary>
    public static bool IsBaseOf(this IMetadataType baseType, IMetadataType type)
    {
      for (var current = type; current != null; current = (current as IMetadataClassType)?.Type?.Base)
      {
        if (current.IsEqualTo(baseType)) return true;
        if ((current as IMetadataClassType)?.Type?.Interfaces?.Any(face => face.IsEqualTo(baseType)) == true) return true;
      }
      return false;
    }
  }
}
