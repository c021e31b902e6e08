// Stands in for the Roslyn worker's hot reload protocol model: what applying a delta reported.
using System.Collections.Generic;

namespace JetBrains.Roslyn.Host.Models;

public sealed record RdApplyDeltaResult(List<RdApplyDeltaDiagnostic> Diagnostics);
