// Stands in for the profiler libraries' blob of a module's metadata (such as an attribute's value).
namespace JetBrains.Common.Util.Metadata.LowLevelMetadata;

public class MetadataBlob
{
  private readonly byte[] myBytes;

  public MetadataBlob(byte[] bytes) => myBytes = bytes;

  public MetadataBlobReader CreateReader() => new MetadataBlobReader(myBytes);
}
