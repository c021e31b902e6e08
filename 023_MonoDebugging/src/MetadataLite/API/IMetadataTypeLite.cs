using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.MetadataLite.API
{
  public interface IMetadataTypeLite : IMetadataTypeMemberLite, IMetadataEntityLite, IMetadataVisibilityFlagsOwner, IEquatable<IMetadataTypeLite>
  {
    [CanBeNull]
    IMetadataTypeLite BaseType { get; }

    IReadOnlyCollection<IMetadataTypeLite> ImplementedInterfaces { get; }


    IEnumerable<IMetadataFieldLite> GetFields();

    IEnumerable<IMetadataPropertyLite> GetProperties();

    IEnumerable<IMetadataMethodLite> GetMethods();

    /// <summary>
    /// Arguments of generic type.
    /// Must be exact the same size as GenericParameterCount, may contain nulls
    /// </summary>
    IMetadataTypeLite[] GenericArguments { get; }

    int GenericParameterCount { get; }

    /// <summary>
    /// The declaring type of a nested type.
    /// </summary>
    [CanBeNull]
    IMetadataTypeLite DeclaringType { get; }

    /// <summary>
    /// Type token
    /// </summary>
    int MetadataToken { get; }

    /// <summary>
    /// Full Type.Name, for generic type includes generic parameters (but not substituted ones) and it's arity.
    /// Can contain '+' symbols for nested types, asterisks and additional round brackets for pointer and array types.
    /// </summary>
    string FullName { get; }

    /// <summary>
    /// Short name, without namespaces and type parameters.
    /// </summary>
    string ShortName { get; }

    string AssemblyQualifiedName { get; }

    bool IsEnum { get; }

    bool IsClass { get; }

    bool IsClassLike { get; }

    bool IsArray { get; }

    /// <summary>
    /// Read together with IsArray.
    /// </summary>
    int ArrayRank { get; }

    bool IsPointer { get; }

    bool IsByRef { get; }

    bool IsInterface { get; }

    /// <summary>
    /// The element type for arrays, pointers and by-ref types; check IsArray, IsPointer or IsByRef
    /// before relying on it.
    /// </summary>
    IMetadataTypeLite ElementType { get; }

    /// <summary>
    /// Read together with IsEnum.
    /// </summary>
    IMetadataTypeLite EnumUnderlyingType { get; }


    bool IsCorLibType { get; }

    ElementType GetMetadataElementType();

    [CanBeNull]
    IMetadataAssemblyLite Assembly { get; }

    /// <summary>
    /// Each entry pairs a member name with its constant, typed as ValueType so the underlying
    /// integer width is kept.
    /// </summary>
    IReadOnlyList<(string name, ValueType value)> GetEnumElements();

    IMetadataTypeLite MakeGenericType(IMetadataTypeLite[] genericArguments);
    
    bool IsGenericType { get; }
    
    bool IsConstructedGenericType { get; }
    
    bool IsGenericTypeDefinition { get; }
    
    /// <summary>
    /// Returns generic type definition
    /// </summary>
    IMetadataTypeLite GetGenericTypeDefinition();

    /// <summary>
    /// Is T, U
    /// </summary>
    bool IsTypeParameter { get; }
  }
}
