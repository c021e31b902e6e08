/*
 * Implements the host reader's type-info interface for a type known only by name, and answers
 * every definition query with nothing: no token, assembly, attributes, flags, base, interfaces,
 * members or nested types. It holds only the name, the assembly name and one generated type
 * parameter for each position of its arity.
 */
using System;
using System.Reflection;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>
  /// A type known only by the name parsed from text, with the assembly the name gives (or none):
  /// it has no definition to read, so no members, attributes or bases.
  /// </summary>
  public class JetMetadataParsedTypeInfo : IMetadataTypeInfo
  {
    public JetMetadataParsedTypeInfo(string fullName, int typeParameterCount, AssemblyNameInfo declaringAssemblyName)
    {
      FullName = fullName;
      DeclaringAssemblyName = declaringAssemblyName;
      // Each type parameter is named after the type with '!' and its index, so three parameters on
      // A.B are A.B!0, A.B!1 and A.B!2, all of type kind.
      TypeParameters = new IMetadataTypeParameter[typeParameterCount];
      for (var i = 0; i < typeParameterCount; i++)
        TypeParameters[i] = new ParsedTypeParameter(fullName + "!" + i, i, TypeParameterKind.TYPE);
    }

    public string FullName { get; }
    public string FullyQualifiedName => FullName;
    public AssemblyNameInfo DeclaringAssemblyName { get; }
    public IMetadataTypeParameter[] TypeParameters { get; }
    /// <summary>
    /// Takes the text after the last '.' or '+', so N.Outer+Inner gives Inner; a name with neither
    /// gives the whole name, since -1 + 1 is 0.
    /// </summary>
    public string Name => FullName.Substring(Math.Max(FullName.LastIndexOf('.'), FullName.LastIndexOf('+')) + 1);
    /// <summary>
    /// Gives a class type with no arguments even when the type has type parameters.
    /// </summary>
    public IMetadataType ToClassType() => new JetMetadataGenericClassType(this, Array.Empty<IMetadataType>());
    public MetadataToken Token => MetadataToken.Nil;
    public IMetadataAssembly Assembly => null;
    public bool HasCustomAttribute(string attributeFullName) => false;
    public IMetadataCustomAttribute[] CustomAttributes => Array.Empty<IMetadataCustomAttribute>();
    public TypeAttributes Attributes => 0;
    public IMetadataClassType Base => null;
    public IMetadataClassType[] Interfaces => Array.Empty<IMetadataClassType>();
    public IMetadataTypeInfo DeclaringType => null;
    public IMetadataField[] GetFields() => Array.Empty<IMetadataField>();
    public IMetadataMethod[] GetMethods() => Array.Empty<IMetadataMethod>();
    public IMetadataProperty[] GetProperties() => Array.Empty<IMetadataProperty>();
    public IMetadataEvent[] GetEvents() => Array.Empty<IMetadataEvent>();
    public IMetadataTypeInfo[] GetNestedTypes() => Array.Empty<IMetadataTypeInfo>();

    private sealed record ParsedTypeParameter(string FullName, int Index, TypeParameterKind Kind) : IMetadataTypeParameter;
  }
}
