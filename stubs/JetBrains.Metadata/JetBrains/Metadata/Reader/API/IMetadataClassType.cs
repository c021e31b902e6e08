// Stand-in for the host metadata reader's reference to a class or struct type, with its generic arguments.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataClassType : IMetadataType
  {
    IMetadataTypeInfo Type { get; }

    IMetadataType[] Arguments { get; }
  }
}
