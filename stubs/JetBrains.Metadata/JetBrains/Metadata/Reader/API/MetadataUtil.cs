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

    /// <summary>Whether the method is of the kinds the flags ask for: Static/Instance and Public/NonPublic, each pair when either is given.</summary>
    public static bool MatchesFlags(this IMetadataMethod method, System.Reflection.BindingFlags flags)
    {
      var isStatic = (method.Attributes & System.Reflection.MethodAttributes.Static) != 0;
      var isPublic = (method.Attributes & System.Reflection.MethodAttributes.MemberAccessMask) == System.Reflection.MethodAttributes.Public;
      bool Matches(bool value, System.Reflection.BindingFlags yes, System.Reflection.BindingFlags no) =>
        (flags & (yes | no)) == 0 || (flags & (value ? yes : no)) != 0;
      return Matches(isStatic, System.Reflection.BindingFlags.Static, System.Reflection.BindingFlags.Instance) &&
             Matches(isPublic, System.Reflection.BindingFlags.Public, System.Reflection.BindingFlags.NonPublic);
    }

    public static bool MatchesName(this IMetadataMethod method, string name, bool caseSensitive) =>
      string.Equals(method.Name, name, caseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase);

    /// <summary>Each generic parameter of the class type's definition with the argument that stands for it.</summary>
    public static IDictionary<IMetadataTypeParameter, IMetadataType> GetSubstitutionDictionary(IMetadataClassType type)
    {
      var result = new Dictionary<IMetadataTypeParameter, IMetadataType>();
      var parameters = type.Type.TypeParameters;
      for (var i = 0; i < parameters.Length && i < type.Arguments.Length; i++)
        result[parameters[i]] = type.Arguments[i];
      return result;
    }

    /// <summary>A class type's generic arguments (the outer types' first); none for other types.</summary>
    public static IMetadataType[] GetGenericArgumentsForType(this IMetadataType type) =>
      (type as IMetadataClassType)?.Arguments ?? System.Array.Empty<IMetadataType>();

    /// <summary>Whether the entity carries an attribute of any of the given types.</summary>
    public static bool HasAttributeOfTypes(this IMetadataEntity entity, params System.Type[] attributeTypes) =>
      System.Array.Exists(attributeTypes, type => entity.HasCustomAttribute(type.FullName));

    /// <summary>Whether a step stepping into the method goes through it: the method or its type is marked to be stepped through.</summary>
    public static bool ShouldStepThrough(MethodSpecification method) =>
      method.Method?.HasAttributeOfTypes(typeof(System.Diagnostics.DebuggerStepThroughAttribute)) == true ||
      method.OwnerType?.Type?.HasAttributeOfTypes(typeof(System.Diagnostics.DebuggerStepThroughAttribute)) == true;
  }
}
