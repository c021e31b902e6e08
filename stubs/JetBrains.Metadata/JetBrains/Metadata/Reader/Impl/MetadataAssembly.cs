// Stand-in for the host metadata reader's assembly; System.Reflection.Metadata reads the types.
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataAssembly : IMetadataAssembly, IMetadataAssemblyInternals
  {
    public MetadataAssembly(IMetadataAccess metadataAccess, IAssemblyLocation location)
    {
      MetadataAccess = metadataAccess;
      Location = location;
    }

    public IMetadataAccess MetadataAccess { get; }
    public IAssemblyLocation Location { get; }
    public IMetadataAssemblyInternals Internals => this;

    public IImageBodyReader CreateImageBodyReader() => new ImageBodyReader(this, Location.OpenForReading());

    /// <summary>The types of the assembly's own attributes.</summary>
    public IClrTypeName[] CustomAttributesTypeNames
    {
      get
      {
        var reader = MetadataAccess.Reader;
        var names = new System.Collections.Generic.List<IClrTypeName>();
        foreach (var handle in reader.GetAssemblyDefinition().GetCustomAttributes())
        {
          var ctor = reader.GetCustomAttribute(handle).Constructor;
          if (ctor.Kind == HandleKind.MemberReference && reader.GetMemberReference((MemberReferenceHandle) ctor).Parent is { Kind: HandleKind.TypeReference } parent)
            names.Add(new ClassType(FullName(reader, (TypeReferenceHandle) parent)));
          else if (ctor.Kind == HandleKind.MethodDefinition)
            names.Add(new ClassType(FullName(reader, reader.GetMethodDefinition((MethodDefinitionHandle) ctor).GetDeclaringType())));
        }
        return names.ToArray();
      }
    }

    public IMetadataType GetTypeFromQualifiedName(string qualifiedName, bool searchReferences)
    {
      var reader = MetadataAccess.Reader;
      foreach (var handle in reader.TypeDefinitions)
        if (FullName(reader, handle) == qualifiedName)
          return new ClassType(qualifiedName);
      if (searchReferences)
        foreach (var handle in reader.TypeReferences)
          if (FullName(reader, handle) == qualifiedName)
            return new ClassType(qualifiedName);
      return NullType.Instance;
    }

    /// <summary>Only type references resolve directly; definitions go through their type info.</summary>
    public IMetadataType GetTypeFromToken(MetadataToken token)
    {
      if (!token.IsTypeRef) return null;
      var reader = MetadataAccess.Reader;
      var handle = MetadataTokens.TypeReferenceHandle((int) (token.Value & 0x00FFFFFF));
      return handle.IsNil || MetadataTokens.GetRowNumber(handle) > reader.GetTableRowCount(TableIndex.TypeRef)
        ? null
        : new ClassType(FullName(reader, handle));
    }

    public IMetadataTypeInfo GetTypeInfoFromToken(MetadataToken token)
    {
      var reader = MetadataAccess.Reader;
      var name = token.IsTypeDef
        ? FullName(reader, MetadataTokens.TypeDefinitionHandle((int) (token.Value & 0x00FFFFFF)))
        : FullName(reader, MetadataTokens.TypeReferenceHandle((int) (token.Value & 0x00FFFFFF)));
      return new ClassType(name);
    }

    private static string FullName(MetadataReader reader, TypeDefinitionHandle handle)
    {
      var type = reader.GetTypeDefinition(handle);
      var name = reader.GetString(type.Name);
      var declaring = type.GetDeclaringType();
      if (!declaring.IsNil) return FullName(reader, declaring) + "+" + name;
      var ns = reader.GetString(type.Namespace);
      return ns.Length == 0 ? name : ns + "." + name;
    }

    private static string FullName(MetadataReader reader, TypeReferenceHandle handle)
    {
      var type = reader.GetTypeReference(handle);
      var name = reader.GetString(type.Name);
      if (type.ResolutionScope.Kind == HandleKind.TypeReference)
        return FullName(reader, (TypeReferenceHandle) type.ResolutionScope) + "+" + name;
      var ns = reader.GetString(type.Namespace);
      return ns.Length == 0 ? name : ns + "." + name;
    }

    private sealed class ClassType : IMetadataType, IMetadataTypeInfo, IClrTypeName
    {
      public ClassType(string fullName) => FullName = fullName;
      public string FullName { get; }
      public IMetadataType ToClassType() => this;
    }
  }
}
