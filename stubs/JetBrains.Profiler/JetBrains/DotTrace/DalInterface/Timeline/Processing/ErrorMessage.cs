// Stands in for the profiler libraries' error of snapshot processing: its case, and its own text if it has one.
namespace JetBrains.DotTrace.DalInterface.Timeline.Processing;

public sealed record ErrorMessage(ErrorCase Case, string Message = null);
