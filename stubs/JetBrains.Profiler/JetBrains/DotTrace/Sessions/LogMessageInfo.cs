// Stands in for the profiler libraries' message about a profiled process.
using JetBrains.Common.Util;

namespace JetBrains.DotTrace.Sessions;

public record LogMessageInfo(int ProcessId, string Message, AlertSeverity Severity);
