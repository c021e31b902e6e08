// Stands in for the profiler libraries' report of an exception that snapshot processing caught and went past.
using System;

namespace JetBrains.DotTrace.DalInterface.Timeline.Processing;

public sealed record CaughtExceptionMessage(Exception Exception);
