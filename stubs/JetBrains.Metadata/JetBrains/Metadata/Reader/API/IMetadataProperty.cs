// Stand-in for the host metadata reader's property definition.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataProperty : IMetadataTypeMember
  {
  }
}
