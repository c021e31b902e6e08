// Stand-in for the host metadata reader's unmanaged function pointer type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataFunctionPointerType : IMetadataType
  {
  }
}
