// Stands in for the profiler engine's timeline channels of the standalone viewer, which an IDE replaces with its own.

namespace JetBrains.DotTrace.Features.SnapshotComponents.Local.Timeline.Model;

public class ChannelsContainer
{
}
