// Stands in for the profiler libraries' informational message of snapshot processing.
namespace JetBrains.DotTrace.DalInterface.Timeline.Processing;

public sealed record InfoMessage(string Message);
