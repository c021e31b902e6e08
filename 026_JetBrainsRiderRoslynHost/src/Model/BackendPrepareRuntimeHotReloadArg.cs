/*
 * Argument to PrepareRuntimeHotReload: the name of a pipe.
 */
namespace JetBrains.Rider.Model;

public sealed record BackendPrepareRuntimeHotReloadArg(string NamePipe);
