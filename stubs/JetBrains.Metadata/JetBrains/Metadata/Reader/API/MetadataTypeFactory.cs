// Stand-in for the host metadata reader's maker of type references.
namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataTypeFactory
  {
    /// <summary>A type that stands for one whose signature could not be read.</summary>
    public static IMetadataType CreateUndecodedType() => new UndecodedType();

    /// <summary>A class or struct type with the given generic arguments; its name is the type's own.</summary>
    public static IMetadataClassType CreateClassType(IMetadataTypeInfo type, IMetadataType[] arguments) =>
      new ClassType(type, arguments ?? System.Array.Empty<IMetadataType>());

    /// <summary>
    /// This stub ignores typeModifiers and pinned, so the class type it returns keeps neither of
    /// them, unlike the array, pointer and reference types made below and the host reader's class
    /// types.
    /// </summary>
    public static IMetadataClassType CreateClassType(IMetadataTypeInfo type, IMetadataType[] arguments, IMetadataTypeModifier[] typeModifiers, bool pinned) =>
      CreateClassType(type, arguments);

    public static IMetadataArrayType CreateArrayType(IMetadataType elementType, uint rank, uint[] sizes, int[] lBounds,
      IMetadataTypeModifier[] typeModifiers, bool pinned) =>
      new ArrayType(elementType, rank, sizes ?? System.Array.Empty<uint>(), lBounds ?? System.Array.Empty<int>(),
        typeModifiers ?? System.Array.Empty<IMetadataTypeModifier>(), pinned);

    public static IMetadataPointerType CreatePointerType(IMetadataType type, IMetadataTypeModifier[] typeModifiers, bool pinned) =>
      new PointerType(type, typeModifiers ?? System.Array.Empty<IMetadataTypeModifier>(), pinned);

    public static IMetadataReferenceType CreateReferenceType(IMetadataType type, IMetadataTypeModifier[] typeModifiers, bool pinned) =>
      new ReferenceType(type, typeModifiers ?? System.Array.Empty<IMetadataTypeModifier>(), pinned);

    private sealed class UndecodedType : IMetadataType
    {
      public string FullName => "<undecoded>";
    }

    private sealed record ClassType(IMetadataTypeInfo Type, IMetadataType[] Arguments) : IMetadataClassType
    {
      public string FullName => Type.FullName;
    }

    private sealed record ArrayType(IMetadataType ElementType, uint Rank, uint[] Sizes, int[] LBounds,
      IMetadataTypeModifier[] TypeModifiers, bool Pinned) : IMetadataArrayType
    {
      public string FullName => ElementType?.FullName + (Rank <= 1 ? "[]" : "[" + new string(',', (int) Rank - 1) + "]");
    }

    private sealed record PointerType(IMetadataType Type, IMetadataTypeModifier[] TypeModifiers, bool Pinned) : IMetadataPointerType
    {
      public string FullName => Type?.FullName + "*";
    }

    private sealed record ReferenceType(IMetadataType Type, IMetadataTypeModifier[] TypeModifiers, bool Pinned) : IMetadataReferenceType
    {
      public string FullName => Type?.FullName + "&";
    }
  }
}
