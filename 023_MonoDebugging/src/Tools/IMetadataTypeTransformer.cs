/*
 * Turns array, pointer, reference and class metadata types into TTarget, and exposes method and
 * type generic arguments as TTarget arrays.
 */
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Tools
{
  public interface IMetadataTypeTransformer<out TTarget>
  {
    TTarget CreateArray(IMetadataArrayType arrayType);
    TTarget CreatePointer(IMetadataPointerType pointerType);
    TTarget CreateReference(IMetadataReferenceType referenceType);
    TTarget CreateClass(IMetadataClassType classType);
    TTarget[] MethodGenericArguments { get; }
    TTarget[] TypeGenericArguments { get; }

  }
}
