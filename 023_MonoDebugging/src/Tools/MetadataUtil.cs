/*
 * Dispatches a metadata type to the matching factory on a transformer, and this is what drives the
 * recursion in MetadataTypeTransformerBase. Arrays, pointers, references and classes each call a
 * Create method. Generic parameters are replaced straight from the transformer's argument arrays.
 * Function pointers and unknown kinds throw.
 */
using System;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Tools
{
  public static class MetadataUtil
  {
      public static TTarget Transform<TTarget>(this IMetadataType metadataType, IMetadataTypeTransformer<TTarget> transformer) {
          switch (metadataType) {
              case IMetadataArrayType arrayType:
                  return transformer.CreateArray(arrayType);
              case IMetadataPointerType pointerType:
                  return transformer.CreatePointer(pointerType);
              case IMetadataReferenceType referenceType:
                  return transformer.CreateReference(referenceType);
              case IMetadataFunctionPointerType _:
                  throw new NotSupportedException($"Metadata function pointers are not supported");
              // A class type whose info is an array type info is handled as the array it
              // describes, and this case must come before the general class case to take effect.
              case IMetadataClassType classType when classType.Type is IMetadataArrayTypeInfo arrayTypeInfo:
                  return arrayTypeInfo.ArrayType.Transform(transformer);
              case IMetadataClassType classType:
                  return transformer.CreateClass(classType);
              case IMetadataTypeParameterReferenceType typeParam:
                  // Method parameters and type parameters are looked up in separate arrays by
                  // position. For example, index 1 of a type parameter with two type arguments
                  // returns the second argument; index 2 throws.
                  var index = typeParam.TypeParameter.Index;
                  if (typeParam.TypeParameter.Kind == TypeParameterKind.METHOD) {
                      if (index >= transformer.MethodGenericArguments.Length) {
                          throw new InvalidOperationException($"Cannot substitute generic method parameter with index {index} because method substitution has only {transformer.MethodGenericArguments.Length} types");
                      }
                      return transformer.MethodGenericArguments[index];
                  } else {
                      if (index >= transformer.TypeGenericArguments.Length) {
                          throw new InvalidOperationException($"Cannot substitute generic type parameter with index {index} because type substitution has only {transformer.TypeGenericArguments.Length} types");
                      }
                      return transformer.TypeGenericArguments[index];
                  }
              default:
                  // Any metadata type kind not matched above ends here with an exception instead
                  // of a default value.
                  throw new InvalidOperationException($"Unexpected metadata type {metadataType.GetType()}");
          }
      }
  }
}
