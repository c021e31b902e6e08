// Stand-in for the host metadata reader's signature decoding: System.Reflection.Metadata walks a signature and this gives its types.
using System.Collections.Immutable;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  /// <summary>
  /// Types named in signatures of one assembly: its definitions with their members, references and
  /// primitives by name. A generic instantiation gives its generic type, without the arguments.
  /// </summary>
  internal sealed class SignatureTypes : ISignatureTypeProvider<IMetadataType, object>
  {
    private readonly MetadataAssembly myAssembly;

    public SignatureTypes(MetadataAssembly assembly) => myAssembly = assembly;

    public IMetadataType GetPrimitiveType(PrimitiveTypeCode typeCode) => new MetadataAssembly.ClassType("System." + typeCode);

    public IMetadataType GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) =>
      (IMetadataType) myAssembly.GetTypeInfoFromToken((uint) MetadataTokens.GetToken(handle));

    public IMetadataType GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind) =>
      myAssembly.GetTypeFromToken((uint) MetadataTokens.GetToken(handle));

    public IMetadataType GetTypeFromSpecification(MetadataReader reader, object genericContext, TypeSpecificationHandle handle, byte rawTypeKind) =>
      reader.GetTypeSpecification(handle).DecodeSignature(this, genericContext);

    public IMetadataType GetSZArrayType(IMetadataType elementType) => new ArrayType(elementType, 1, elementType.FullName + "[]");

    public IMetadataType GetArrayType(IMetadataType elementType, ArrayShape shape) =>
      new ArrayType(elementType, (uint) shape.Rank, elementType.FullName + "[" + new string(',', shape.Rank - 1) + "]");

    public IMetadataType GetByReferenceType(IMetadataType elementType) => new ReferenceType(elementType, elementType.FullName + "&");

    public IMetadataType GetPointerType(IMetadataType elementType) => new PointerType(elementType, elementType.FullName + "*");

    public IMetadataType GetGenericInstantiation(IMetadataType genericType, ImmutableArray<IMetadataType> typeArguments) => genericType;

    public IMetadataType GetGenericTypeParameter(object genericContext, int index) =>
      new TypeParameterReference(new MetadataAssembly.TypeParameter("!" + index, index, TypeParameterKind.TYPE, 0));

    public IMetadataType GetGenericMethodParameter(object genericContext, int index) =>
      new TypeParameterReference(new MetadataAssembly.TypeParameter("!!" + index, index, TypeParameterKind.METHOD, 0));

    public IMetadataType GetFunctionPointerType(MethodSignature<IMetadataType> signature) => NullType.Instance;

    public IMetadataType GetModifiedType(IMetadataType modifier, IMetadataType unmodifiedType, bool isRequired) => unmodifiedType;

    public IMetadataType GetPinnedType(IMetadataType elementType) => elementType;

    private sealed record ArrayType(IMetadataType ElementType, uint Rank, string FullName) : IMetadataArrayType
    {
      public int[] LBounds => System.Array.Empty<int>();
      public uint[] Sizes => System.Array.Empty<uint>();
      public IMetadataTypeModifier[] TypeModifiers => System.Array.Empty<IMetadataTypeModifier>();
      public bool Pinned => false;
    }

    private sealed record ReferenceType(IMetadataType Type, string FullName) : IMetadataReferenceType
    {
      public IMetadataTypeModifier[] TypeModifiers => System.Array.Empty<IMetadataTypeModifier>();
      public bool Pinned => false;
    }

    private sealed record PointerType(IMetadataType Type, string FullName) : IMetadataPointerType
    {
      public IMetadataTypeModifier[] TypeModifiers => System.Array.Empty<IMetadataTypeModifier>();
      public bool Pinned => false;
    }

    private sealed record TypeParameterReference(IMetadataTypeParameter TypeParameter) : IMetadataTypeParameterReferenceType
    {
      public string FullName => TypeParameter.FullName;
    }
  }
}
