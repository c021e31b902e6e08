// Stands in for the Roslyn worker's hot reload protocol model: the debugged process.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdPrepareDebugHotReloadArg(int ProcessId);
