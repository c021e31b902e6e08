/*
 * Rebuilds metadata types as some target representation by recursion. Each public Create method
 * first transforms the inner types through MetadataUtil.Transform, which dispatches back into this
 * object. It then hands the converted parts to the matching abstract factory that a subclass
 * implements. The two generic argument arrays are what Transform substitutes for method and type
 * parameters.
 */
using System;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;

namespace Mono.Debugging.Tools
{
  public abstract class MetadataTypeTransformerBase<TTarget>: IMetadataTypeTransformer<TTarget>
  {
    protected MetadataTypeTransformerBase(TTarget[] methodGenericArguments, TTarget[] typeGenericArguments) {
      MethodGenericArguments = methodGenericArguments;
      TypeGenericArguments   = typeGenericArguments;
    }

    public TTarget[] MethodGenericArguments { get; }
    public TTarget[] TypeGenericArguments   { get; }

    public TTarget CreateArray(IMetadataArrayType arrayType) {
      // The element type is converted before the array itself, so the factory receives a finished
      // target. Rank, bounds, sizes, modifiers and pinning are passed on unchanged.
      var target = arrayType.ElementType.Transform(this);
      return CreateArray(target, arrayType.Rank, arrayType.LBounds, arrayType.Sizes, arrayType.TypeModifiers, arrayType.Pinned);
    }

    protected abstract TTarget CreateArray(TTarget elementType, uint rank, int[] arrayTypeLBounds, uint[] arrayTypeSizes, IMetadataTypeModifier[] arrayTypeTypeModifiers, bool arrayTypePinned);

    public TTarget CreatePointer(IMetadataPointerType pointerType) {
      var target = pointerType.Type.Transform(this);
      return CreatePointer(target, pointerType.TypeModifiers, pointerType.Pinned);
    }

    protected abstract TTarget CreatePointer(TTarget underlyingType, IMetadataTypeModifier[] pointerTypeTypeModifiers, bool pointerTypePinned);

    public TTarget CreateReference(IMetadataReferenceType referenceType) {
      var target = referenceType.Type.Transform(this);
      return CreateReference(target, referenceType.TypeModifiers, referenceType.Pinned);
    }

    protected abstract TTarget CreateReference(TTarget underlyingType, IMetadataTypeModifier[] referenceTypeTypeModifiers, bool referenceTypePinned);

    /// <summary>
    /// Each generic argument is transformed in order, so a class with no arguments gets an empty
    /// array. For List&lt;T&gt; with T mapped to int, the factory receives List's type info and one
    /// target for int.
    /// </summary>
    public TTarget CreateClass(IMetadataClassType classType) {
      var targetArgs = new TTarget[classType.Arguments.Length];
      
      for (var i = 0; i < classType.Arguments.Length; i++) {
        targetArgs[i] = classType.Arguments[i].Transform(this);
      }

      return CreateClass(classType.Type, targetArgs);
    }

    protected abstract TTarget CreateClass(IMetadataTypeInfo classInfo, TTarget[] genericTypeArguments);
  }
}
