/*
 * Argument to StartDebugHotReloadService: a port and an id.
 */
namespace JetBrains.Rider.Model;

public sealed record BackendDebugHotReloadServiceArg(int Port, long Id);
