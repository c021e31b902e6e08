// Stand-in for the host metadata reader's property definition; System.Reflection.Metadata reads its row, signature and accessors.
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  internal sealed class MetadataProperty : IMetadataProperty
  {
    public MetadataProperty(MetadataAssembly assembly, PropertyDefinitionHandle handle, IMetadataTypeInfo declaringType, IMetadataMethod[] methods)
    {
      Owner = assembly;
      DeclaringType = declaringType;
      Token = (uint) MetadataTokens.GetToken(handle);
      var definition = assembly.MetadataAccess.Reader.GetPropertyDefinition(handle);
      Name = assembly.MetadataAccess.Reader.GetString(definition.Name);
      Attributes = definition.Attributes;
      Type = definition.DecodeSignature(new SignatureTypes(assembly), null).ReturnType;
      var accessors = definition.GetAccessors();
      Getter = Accessor(methods, accessors.Getter);
      Setter = Accessor(methods, accessors.Setter);
    }

    private static IMetadataMethod Accessor(IMetadataMethod[] methods, MethodDefinitionHandle handle) =>
      handle.IsNil ? null : methods.FirstOrDefault(m => m.Token.Value == (uint) MetadataTokens.GetToken(handle));

    private MetadataAssembly Owner { get; }

    public string Name { get; }
    public IMetadataTypeInfo DeclaringType { get; }
    public MetadataToken Token { get; }
    public IMetadataAssembly Assembly => Owner;
    public IMetadataType Type { get; }
    public System.Reflection.PropertyAttributes Attributes { get; }
    public IMetadataMethod Getter { get; }
    public IMetadataMethod Setter { get; }

    // The stand-in reads no attribute tables.
    public IMetadataCustomAttribute[] CustomAttributes => System.Array.Empty<IMetadataCustomAttribute>();
    public bool HasCustomAttribute(string attributeFullName) => false;
  }
}
