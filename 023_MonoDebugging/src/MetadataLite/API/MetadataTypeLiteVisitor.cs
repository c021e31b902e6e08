/*
 * Base for operations that differ by the shape of a metadata type. Visit classifies a type and
 * calls exactly one abstract handler, passing it the parts it needs: element type, rank,
 * underlying type or generic arguments. The tests run in a fixed order and the first match wins,
 * so enums and Nullable<T> reach their own handlers before the general class-like test; a type
 * that matches nothing goes to VisitOther.
 */
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using static Mono.Debugging.MetadataLite.API.MetadataTypeLiteEx;

namespace Mono.Debugging.MetadataLite.API
{
  public abstract class MetadataTypeLiteVisitor<T>
  {
    protected abstract T VisitClass(IMetadataTypeLite classType, IMetadataTypeLite[] genericArguments);

    protected abstract T VisitArray(IMetadataTypeLite elementType, int rank);

    protected abstract T VisitPointer(IMetadataTypeLite underlyingType);

    protected abstract T VisitByRef(IMetadataTypeLite underlyingType);

    protected abstract T VisitEnum(IMetadataTypeLite enumType);

    protected abstract T VisitNullable(IMetadataTypeLite nullableType, IMetadataTypeLite underlyingType);

    protected abstract T VisitOther(IMetadataTypeLite type);

    public T Visit(IMetadataTypeLite type)
    {
      if (type.IsEnum)
        return VisitEnum(type);

      if (type.IsNullable())
        return VisitNullable(type, type.GenericArguments[0]);

      if (type.IsArray)
        return VisitArray(type.ElementType, type.ArrayRank);

      if (type.IsPointer)
        return VisitPointer(type.ElementType);

      if (type.IsByRef)
        return VisitByRef(type.ElementType);

      if (type.IsClassLike)
        return VisitClass(type, type.GenericArguments);

      return VisitOther(type);
    }
  }
}
