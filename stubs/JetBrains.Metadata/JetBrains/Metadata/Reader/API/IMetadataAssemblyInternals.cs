// Stand-in for the host metadata reader's type lookups of an assembly, by token or by qualified name.
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataAssemblyInternals : IMetadataAssembly
  {
    IMetadataType GetTypeFromToken(MetadataToken token);

    /// <summary>A method definition with its declaring type; null for any other token.</summary>
    MethodSpecification GetMethodFromToken(MetadataToken token);

    /// <summary>The method a call names by definition, reference or instantiation token, its signature read in the given context; null when it is not in this assembly.</summary>
    MethodSpecification GetMethodFromToken(MetadataToken token, TypeDecodeContext decodeContext);
  }
}
