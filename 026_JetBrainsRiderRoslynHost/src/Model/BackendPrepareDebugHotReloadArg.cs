/*
 * Argument to PrepareDebugHotReload: the debugged process's id.
 */
namespace JetBrains.Rider.Model;

public sealed record BackendPrepareDebugHotReloadArg(int ProcessId);
