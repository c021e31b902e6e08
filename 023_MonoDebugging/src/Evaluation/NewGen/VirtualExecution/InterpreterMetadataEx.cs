/*
 * Maps metadata types and reflection types to CLR element types, uses that mapping to decide
 * whether a type is a value type, and substitutes generic arguments into member types. Primitive
 * detection goes by full name through one shared table, which is checked before any base-type
 * test, so System.Int32 gets I4 rather than ValueType. SubstituteGenericArguments builds a map
 * from type parameters to arguments out of the call's owner type and method, applies it, and
 * returns the input type when nothing changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// What the interpreter asks of metadata types: their element type, whether they are value types,
  /// and their generic substitution.
  /// </summary>
  public static class InterpreterMetadataEx
  {
    /// <summary>
    /// Read-only after static initialization; besides the numeric primitives it holds Void, String
    /// and Object, which IsValueType then rules out by element type.
    /// </summary>
    private static readonly Dictionary<string, ElementType> ourPrimitives = new Dictionary<string, ElementType>
    {
      ["System.Void"] = ElementType.Void, ["System.Boolean"] = ElementType.Boolean, ["System.Char"] = ElementType.Char,
      ["System.SByte"] = ElementType.I1, ["System.Byte"] = ElementType.U1, ["System.Int16"] = ElementType.I2,
      ["System.UInt16"] = ElementType.U2, ["System.Int32"] = ElementType.I4, ["System.UInt32"] = ElementType.U4,
      ["System.Int64"] = ElementType.I8, ["System.UInt64"] = ElementType.U8, ["System.Single"] = ElementType.R4,
      ["System.Double"] = ElementType.R8, ["System.String"] = ElementType.String, ["System.IntPtr"] = ElementType.I,
      ["System.UIntPtr"] = ElementType.U, ["System.Object"] = ElementType.Object,
    };

    /// <summary>The element type of a primitive's full name (System.Int32: I4, ...); null for other names.</summary>
    public static ElementType? PrimitiveElementType(string fullName) =>
      fullName != null && ourPrimitives.TryGetValue(fullName, out var elementType) ? elementType : null;

    /// <summary>
    /// Array, pointer and byref shapes match before the name lookup; a class type is a ValueType
    /// only when its direct base is ValueType or Enum, and Class otherwise.
    /// </summary>
    public static ElementType ToElementType(this IMetadataType type) => type switch
    {
      null => ElementType.Object,
      IMetadataArrayType { Rank: 1 } => ElementType.SzArray,
      IMetadataArrayType => ElementType.Array,
      IMetadataPointerType => ElementType.Ptr,
      IMetadataReferenceType => ElementType.ByRef,
      _ when PrimitiveElementType(type.FullName) is { } elementType => elementType,
      IMetadataClassType classType when IsValueTypeDefinition(classType) => ElementType.ValueType,
      _ => ElementType.Class
    };

    /// <summary>
    /// For reflection types the same table decides first, then Type.IsValueType.
    /// </summary>
    public static ElementType ToElementType(this Type type) =>
      PrimitiveElementType(type.FullName) ?? (type.IsValueType ? ElementType.ValueType : ElementType.Class);

    /// <summary>
    /// Anything outside the reference-like element types counts, so primitives, ValueType, pointers
    /// and byrefs all give true.
    /// </summary>
    public static bool IsValueType(this IMetadataType type) =>
      type.ToElementType() is not (ElementType.String or ElementType.Object or ElementType.Class or ElementType.SzArray or ElementType.Array or ElementType.Void);

    /// <summary>
    /// String and Object appear in the table but fail the element-type test, so only real
    /// primitives pass through the second branch.
    /// </summary>
    public static bool IsValueType(this IMetadataTypeInfo type) =>
      type.Base?.FullName is "System.ValueType" or "System.Enum" || ourPrimitives.ContainsKey(type.FullName ?? "") && type.ToClassType().IsValueType();

    /// <summary>
    /// True when the type's assembly carries one of these core library names.
    /// </summary>
    public static bool IsRuntimeCoreLibType(this IMetadataClassType type) =>
      type.Type?.DeclaringAssemblyName?.Name is "System.Private.CoreLib" or "mscorlib" or "netstandard" or "System.Runtime";

    public static bool IsNullable(this IMetadataClassType type) => type.Type?.FullName == "System.Nullable`1";

    /// <summary>
    /// A null argument list gives an empty array, so callers can iterate without a null check.
    /// </summary>
    public static IMetadataType[] GetGenericArgumentsForType(this IMetadataClassType type) => type.Arguments ?? Array.Empty<IMetadataType>();

    /// <summary>Replaces the owner type's and the method's type parameters by the arguments the call gives.</summary>
    public static IMetadataType SubstituteGenericArguments(this IMetadataType type, MethodSpecification methodSpecification, IMetadataType[] methodGenericArguments)
    {
      var substitution = new Dictionary<IMetadataTypeParameter, IMetadataType>();
      var ownerParameters = methodSpecification.OwnerType?.Type?.TypeParameters ?? Array.Empty<IMetadataTypeParameter>();
      var ownerArguments = methodSpecification.OwnerType?.GetGenericArgumentsForType() ?? Array.Empty<IMetadataType>();
      // Zip pairs parameters and arguments by position and stops at the shorter list, so
      // parameters without an argument stay unmapped.
      foreach (var (parameter, argument) in ownerParameters.Zip(ownerArguments))
        substitution[parameter] = argument;
      // Method parameters are added after the owner's, so if a key appears in both, the method's
      // argument is kept.
      foreach (var (parameter, argument) in (methodSpecification.Method.TypeParameters ?? Array.Empty<IMetadataTypeParameter>()).Zip(methodGenericArguments))
        substitution[parameter] = argument;
      // A reference to a type parameter is substituted through the parameter itself: for a call to
      // List<int>.Add, T maps to int.
      var parameterType = type is IMetadataTypeParameterReferenceType reference ? reference.TypeParameter : type;
      // When substitution returns the very same object nothing was replaced, and the original type
      // is returned rather than the bare parameter.
      return parameterType.SubstituteGenericArguments(substitution) is var result && !ReferenceEquals(result, parameterType) ? result : type;
    }

    public static IMetadataType SubstituteGenericArguments(this IMetadataType type, MethodInstantiation methodInstantiation) =>
      type.SubstituteGenericArguments(methodInstantiation.MethodSpecification, methodInstantiation.GenericArguments);

    /// <summary>
    /// Only the direct base is checked.
    /// </summary>
    private static bool IsValueTypeDefinition(IMetadataClassType type) =>
      type.Type?.Base?.FullName is "System.ValueType" or "System.Enum";
  }
}
