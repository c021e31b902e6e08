// Stand-in for the host metadata reader's method definition; System.Reflection.Metadata reads its row and signature.
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  internal sealed class MetadataMethod : IMetadataMethod
  {
    public MetadataMethod(MetadataAssembly assembly, MethodDefinitionHandle handle, IMetadataTypeInfo declaringType)
    {
      Owner = assembly;
      DeclaringType = declaringType;
      Token = (uint) MetadataTokens.GetToken(handle);
      var reader = assembly.MetadataAccess.Reader;
      var definition = reader.GetMethodDefinition(handle);
      Name = reader.GetString(definition.Name);
      Attributes = definition.Attributes;
      RelativeVirtualAddress = definition.RelativeVirtualAddress;
      var signature = definition.DecodeSignature(new SignatureTypes(assembly), null);
      ReturnValue = new Return(signature.ReturnType);
      var names = definition.GetParameters().Select(reader.GetParameter).ToDictionary(p => p.SequenceNumber, p => reader.GetString(p.Name));
      Parameters = signature.ParameterTypes.Select((type, i) => (IMetadataParameter) new Parameter(names.TryGetValue(i + 1, out var name) ? name : "", type)).ToArray();
      myAttributes = definition.GetCustomAttributes();
      TypeParameters = definition.GetGenericParameters().Select((p, i) => (IMetadataTypeParameter) new MetadataAssembly.TypeParameter(reader.GetString(reader.GetGenericParameter(p).Name), i, TypeParameterKind.METHOD, Token.Value)).ToArray();
    }

    private MetadataAssembly Owner { get; }

    private readonly CustomAttributeHandleCollection myAttributes;

    /// <summary>Where the body starts in the image; 0 for a method without one.</summary>
    public int RelativeVirtualAddress { get; }

    public uint CodeRva => (uint) RelativeVirtualAddress;

    public string Name { get; }
    public IMetadataTypeInfo DeclaringType { get; }
    public MetadataToken Token { get; }
    public IMetadataAssembly Assembly => Owner;
    public IMetadataParameter[] Parameters { get; }
    public IMetadataReturnValue ReturnValue { get; }
    public System.Reflection.MethodAttributes Attributes { get; }
    public IMetadataTypeParameter[] TypeParameters { get; }

    // The stand-in reads no MethodImpl tables, nor the attributes' arguments.
    public IList<API.MethodSpecification> ImplementedMethods => System.Array.Empty<API.MethodSpecification>();
    public IMetadataCustomAttribute[] CustomAttributes => System.Array.Empty<IMetadataCustomAttribute>();
    public bool HasCustomAttribute(string attributeFullName) => Owner.AttributeTypeNames(myAttributes).Contains(attributeFullName);

    public override string ToString() => $"{DeclaringType.FullName}.{Name}";

    private sealed record Return(IMetadataType Type) : IMetadataReturnValue;

    private sealed record Parameter(string Name, IMetadataType Type) : IMetadataParameter
    {
      public object DefaultValue => null;
    }
  }
}
