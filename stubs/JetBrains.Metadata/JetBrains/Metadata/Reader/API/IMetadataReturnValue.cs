// Stand-in for the host metadata reader's method return value.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataReturnValue
  {
    IMetadataType Type { get; }
  }
}
