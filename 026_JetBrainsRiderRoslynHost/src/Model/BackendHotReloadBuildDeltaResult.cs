using System.Collections.Generic;

namespace JetBrains.Rider.Model;

/// <summary>Only Success carries a build id, only CompilationError diagnostics.</summary>
public sealed record BackendHotReloadBuildDeltaResult(HotReloadBuildDeltaResultKind Kind, List<BackendHotReloadDiagnostic>? Diagnostics, int? BuildId);
