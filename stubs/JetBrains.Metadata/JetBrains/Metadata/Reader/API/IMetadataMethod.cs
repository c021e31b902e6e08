// Stand-in for the host metadata reader's method definition.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataMethod : IMetadataTypeMember
  {
    IMetadataParameter[] Parameters { get; }
  }
}
