// Stand-in for the host metadata reader's context of a signature being decoded: the generic parameters of the type and method it is read in.
namespace JetBrains.Metadata.Reader.API
{
  public sealed class TypeDecodeContext
  {
    public static readonly TypeDecodeContext Empty = new TypeDecodeContext(System.Array.Empty<IMetadataTypeParameter>(), System.Array.Empty<IMetadataTypeParameter>());

    public TypeDecodeContext(IMetadataTypeParameter[] typeParameters, IMetadataTypeParameter[] methodTypeParameters)
    {
      TypeParameters = typeParameters;
      MethodTypeParameters = methodTypeParameters;
    }

    /// <summary>What !n in a signature stands for.</summary>
    public IMetadataTypeParameter[] TypeParameters { get; }

    /// <summary>What !!n in a signature stands for.</summary>
    public IMetadataTypeParameter[] MethodTypeParameters { get; }
  }
}
