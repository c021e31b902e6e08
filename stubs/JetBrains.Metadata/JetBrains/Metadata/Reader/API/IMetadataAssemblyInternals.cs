// Stand-in for the host metadata reader's type lookups of an assembly, by token or by qualified name.
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataAssemblyInternals : IMetadataAssembly
  {
    IMetadataType GetTypeFromToken(MetadataToken token);

    /// <summary>A method definition with its declaring type; null for any other token.</summary>
    MethodSpecification GetMethodFromToken(MetadataToken token);
  }
}
