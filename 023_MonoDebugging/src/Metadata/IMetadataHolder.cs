using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Metadata
{
  /// <summary>
  /// Holds the metadata loader that the evaluation reads generated and debuggee assemblies with;
  /// null once the session's metadata is gone.
  /// </summary>
  public interface IMetadataHolder
  {
    MetadataLoader MetadataLoader { get; }
  }
}
