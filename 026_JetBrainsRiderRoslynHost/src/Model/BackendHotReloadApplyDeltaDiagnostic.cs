/*
 * One diagnostic from applying a delta, tied to a module by name.
 */
namespace JetBrains.Rider.Model;

public sealed record BackendHotReloadApplyDeltaDiagnostic(string ModuleName, string Message);
