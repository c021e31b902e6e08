// Stands in for the profiler libraries' token-level reader of a module's metadata; System.Reflection.Metadata reads it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using JetBrains.Metadata.Access;

namespace JetBrains.Common.Util.Metadata.LowLevelMetadata;

public class LowLevelMetadataWithoutCache
{
  private readonly MetadataReader myReader;

  public LowLevelMetadataWithoutCache(IMetadataAccess access) => myReader = access.Reader;

  public Guid Mvid => myReader.GetGuid(myReader.GetModuleDefinition().Mvid);

  public IEnumerable<MetadataToken> MethodDefs => myReader.MethodDefinitions.Select(handle => Token(handle));

  public (string Name, MetadataToken DeclaringType, int RelativeVirtualAddress) GetMethodProperties(MetadataToken method)
  {
    var definition = myReader.GetMethodDefinition((MethodDefinitionHandle) Handle(method));
    return (myReader.GetString(definition.Name), Token(definition.GetDeclaringType()), definition.RelativeVirtualAddress);
  }

  /// <summary>The type first, then the types it is nested in, the outermost last.</summary>
  public IList<MetadataToken> GetNestedTypesChain(MetadataToken type)
  {
    var chain = new List<MetadataToken>();
    for (var handle = (TypeDefinitionHandle) Handle(type); !handle.IsNil; handle = myReader.GetTypeDefinition(handle).GetDeclaringType())
      chain.Add(Token(handle));
    return chain;
  }

  public (string TypeName, string FullName) GetTypeDefProperties(MetadataToken type)
  {
    var definition = myReader.GetTypeDefinition((TypeDefinitionHandle) Handle(type));
    return FullName(myReader.GetString(definition.Namespace), myReader.GetString(definition.Name));
  }

  public IEnumerable<MetadataToken> GetCustomAttributes(MetadataToken owner) =>
    myReader.GetCustomAttributes(Handle(owner)).Select(handle => Token(handle)).ToList();

  /// <summary>The type of the attribute's constructor.</summary>
  public (string TypeName, string FullName) GetCustomAttributeTypeRef(MetadataToken attribute)
  {
    var constructor = myReader.GetCustomAttribute((CustomAttributeHandle) Handle(attribute)).Constructor;
    var type = constructor.Kind == HandleKind.MemberReference
      ? myReader.GetMemberReference((MemberReferenceHandle) constructor).Parent
      : myReader.GetMethodDefinition((MethodDefinitionHandle) constructor).GetDeclaringType();
    if (type.Kind == HandleKind.TypeReference)
    {
      var reference = myReader.GetTypeReference((TypeReferenceHandle) type);
      return FullName(myReader.GetString(reference.Namespace), myReader.GetString(reference.Name));
    }
    return GetTypeDefProperties(Token(type));
  }

  public (MetadataToken Constructor, MetadataBlob Value) GetCustomAttributeProperties(MetadataToken attribute)
  {
    var customAttribute = myReader.GetCustomAttribute((CustomAttributeHandle) Handle(attribute));
    return (Token(customAttribute.Constructor), new MetadataBlob(myReader.GetBlobBytes(customAttribute.Value)));
  }

  private static (string TypeName, string FullName) FullName(string @namespace, string name) =>
    (name, string.IsNullOrEmpty(@namespace) ? name : $"{@namespace}.{name}");

  private static MetadataToken Token(EntityHandle handle) => (uint) MetadataTokens.GetToken(handle);

  private static EntityHandle Handle(MetadataToken token) => MetadataTokens.EntityHandle((int) token.Value);
}
