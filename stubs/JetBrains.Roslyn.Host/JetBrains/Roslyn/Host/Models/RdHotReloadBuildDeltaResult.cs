// Stands in for the Roslyn worker's hot reload protocol model: a built delta's kind, diagnostics and build id.
using System.Collections.Generic;

namespace JetBrains.Roslyn.Host.Models;

public sealed record RdHotReloadBuildDeltaResult(RdHotReloadBuildRoslynDeltaResultKind Kind, List<RdHotReloadDiagnostic>? Diagnostics, int? BuildId);
