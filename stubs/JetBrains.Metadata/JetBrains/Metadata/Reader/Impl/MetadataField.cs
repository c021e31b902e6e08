// Stand-in for the host metadata reader's field definition; System.Reflection.Metadata reads its row and signature.
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  internal sealed class MetadataField : IMetadataField
  {
    public MetadataField(MetadataAssembly assembly, FieldDefinitionHandle handle, IMetadataTypeInfo declaringType)
    {
      Owner = assembly;
      DeclaringType = declaringType;
      Token = (uint) MetadataTokens.GetToken(handle);
      var definition = assembly.MetadataAccess.Reader.GetFieldDefinition(handle);
      Name = assembly.MetadataAccess.Reader.GetString(definition.Name);
      Attributes = definition.Attributes;
      Type = definition.DecodeSignature(new SignatureTypes(assembly), null);
    }

    private MetadataAssembly Owner { get; }

    public string Name { get; }
    public IMetadataTypeInfo DeclaringType { get; }
    public MetadataToken Token { get; }
    public IMetadataAssembly Assembly => Owner;
    public IMetadataType Type { get; }
    public System.Reflection.FieldAttributes Attributes { get; }

    // The stand-in reads no constant or attribute tables.
    public object GetLiteralValue() => null;
    public IMetadataCustomAttribute[] CustomAttributes => System.Array.Empty<IMetadataCustomAttribute>();
    public bool HasCustomAttribute(string attributeFullName) => false;
  }
}
