// Stands in for the profiler libraries' warning of snapshot processing: data that may be unreliable.
namespace JetBrains.DotTrace.DalInterface.Timeline.Processing;

public sealed record WarningMessage(string Text);
