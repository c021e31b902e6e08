// Stands in for the profiler libraries' reader of a snapshot's metadata.
namespace JetBrains.DotTrace.Features.Metadata;

public interface IMetadataReaderMerged
{
}
