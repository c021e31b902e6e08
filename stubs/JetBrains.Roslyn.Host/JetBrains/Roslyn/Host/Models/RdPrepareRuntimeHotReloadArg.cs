// Stands in for the Roslyn worker's hot reload protocol model: the agent's pipe of a running process.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdPrepareRuntimeHotReloadArg(string NamePipe);
