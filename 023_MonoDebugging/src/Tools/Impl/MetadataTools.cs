/*
 * Answers reflection-style questions about metadata types, methods, fields, properties and events
 * through the JetBrains metadata reader. Most type queries first resolve the type to its type
 * info. When that fails they return an empty array or null rather than throwing, and GetShortName
 * is the one that throws. The IsStatic overloads for properties and events take the answer from an
 * accessor method and throw when there is none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Tools.Impl
{
  public class MetadataTools : IMetadataTools<IMetadataType, IMetadataMethod, IMetadataField, IMetadataProperty, IMetadataEvent>,
                               IMetadataTools<IMetadataType, IMetadataMethod> {
    public IEqualityComparer<IMetadataType> TypeComparer => JetBrains.Metadata.Reader.API.MetadataTypeComparer.Instance;

    /// <summary>
    /// With BindingFlags.Default, every method of the type is returned unfiltered. Any other flags
    /// filter each method through MatchesFlags, and a type whose info cannot be resolved gives an
    /// empty array.
    /// </summary>
    public IMetadataMethod[] GetMethods(IMetadataType type, BindingFlags flags = BindingFlags.Default) {
      var typeInfo = type.GetTypeInfoForMetadataType();
      if (typeInfo == null)
        return new IMetadataMethod[0];

      var methods = typeInfo.GetMethods();
      if (flags == BindingFlags.Default) {
        return methods;
      }
      return methods.Where(method => method.MatchesFlags(flags)).ToArray();
    }

    /// <summary>
    /// Applies the flag filter first and then keeps only the methods whose name matches, with the
    /// given case sensitivity.
    /// </summary>
    public IMetadataMethod[] GetMethods(IMetadataType typeInfo, string name, bool caseSensitive = true, BindingFlags flags = BindingFlags.Default) {
      return GetMethods(typeInfo, flags).Where(method => method.MatchesName(name, caseSensitive)).ToArray();
    }

    public IMetadataType GetDeclaringType(IMetadataMethod method) {
      return method.DeclaringType.ToClassType();
    }

    [CanBeNull]
    public IMetadataType GetDeclaringType(IMetadataType type) {
      // Returns null both when the type cannot be resolved and when it is not nested. Otherwise
      // the declaring type's info is turned back into a class type.
      var typeInfo = type.GetTypeInfoForMetadataType();
      if (typeInfo == null)
        return null;

      var declaringType = typeInfo.DeclaringType;
      if (declaringType == null)
        return null;

      return declaringType.ToClassType();
    }

    public IMetadataType[] GetNestedTypes(IMetadataType type) {
      var typeInfo = type.GetTypeInfoForMetadataType();
      // Null from either the resolution or GetNestedTypes gives the shared empty array.
      return typeInfo?.GetNestedTypes()?.Select(x => x.ToClassType()).ToArray() ?? EmptyArray<IMetadataType>.Instance;
    }

    public string GetFullyQualifiedName(IMetadataType type) {
      return type.FullName;
    }

    /// <summary>
    /// Unlike the other queries, a type with no resolvable info makes this one throw instead of
    /// returning an empty value.
    /// </summary>
    public string GetShortName(IMetadataType type) {
      var name = type.GetTypeInfoForMetadataType()?.Name;
      if (name == null)
        throw new System.InvalidOperationException($"Failed to get the short name for {type}");
      return name;
    }

    public bool IsStatic(IMetadataMethod method) {
      return method.IsStatic;
    }

    public bool TypeIsAvailable(string typeName, IMetadataMethod metaMethod) {
      // Looks the qualified name up in the assembly of the method's declaring type. The type
      // counts as available only if it is found and resolved, so a missing assembly or an
      // unresolved type gives false.
      var type = ((IMetadataEntity)metaMethod.DeclaringType).Assembly?.GetTypeFromQualifiedName(typeName, true);
      return type != null && type.IsResolved;
    }
    public IMetadataType GetReturnType(IMetadataMethod method) {
      return method.Signature.ReturnType;
    }

    public IMetadataType GetBaseType(IMetadataType type) {
      return JetBrains.Metadata.Reader.API.MetadataTypeUtil.GetBaseType(type);
    }

    public IMetadataField[] GetFields(IMetadataType type) {
      var typeInfo = type.GetTypeInfoForMetadataType();
      if (typeInfo == null)
        return EmptyArray<IMetadataField>.Instance;
      // Null-coalescing here also covers type info that resolves but returns no field array.
      // GetProperties and GetEvents follow the same pattern.
      return typeInfo.GetFields() ?? EmptyArray<IMetadataField>.Instance;
    }

    public IMetadataProperty[] GetProperties(IMetadataType type) {
      var typeInfo = type.GetTypeInfoForMetadataType();
      if (typeInfo == null)
        return EmptyArray<IMetadataProperty>.Instance;
      return typeInfo.GetProperties() ?? EmptyArray<IMetadataProperty>.Instance;
    }

    public IMetadataEvent[] GetEvents(IMetadataType type) {
      var typeInfo = type.GetTypeInfoForMetadataType();
      if (typeInfo == null)
        return EmptyArray<IMetadataEvent>.Instance;
      return typeInfo.GetEvents() ?? EmptyArray<IMetadataEvent>.Instance;
    }

    public string GetName(IMetadataField field) => field.Name;
    public string GetName(IMetadataProperty property) => property.Name;
    public string GetName(IMetadataEvent @event) => @event.Name;

    public bool IsStatic(IMetadataField field) => field.IsStatic;

    public bool IsStatic(IMetadataProperty property) {
      // The getter decides when present; otherwise the setter does. A property with neither
      // accessor throws.
      var method = property.Getter ?? property.Setter;
      if (method == null) {
        throw new System.ArgumentException($"Invaild property {property}");
      }

      return method.IsStatic;
    }

    public bool IsStatic(IMetadataEvent @event) {
      // Checks the adder first, then the remover, and throws only if the event has neither.
      var method = @event.Adder;
      if (method != null)
        return method.IsStatic;

      method = @event.Remover;
      if (method != null)
        return method.IsStatic;

      throw new System.ArgumentException($"Invaild event {@event}");
    }
  }
}
