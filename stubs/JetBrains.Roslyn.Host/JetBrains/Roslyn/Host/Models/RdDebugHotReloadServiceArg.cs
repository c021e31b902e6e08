// Stands in for the Roslyn worker's hot reload protocol model: the debugger's connection.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdDebugHotReloadServiceArg(int Port, long Id);
