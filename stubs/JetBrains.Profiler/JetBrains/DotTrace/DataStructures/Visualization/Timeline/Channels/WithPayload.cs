// Stands in for the profiler engine's timeline item with the value measured for it.
namespace JetBrains.DotTrace.DataStructures.Visualization.Timeline.Channels;

public readonly record struct WithPayload<T, TPayload>(T Item, TPayload Payload);
