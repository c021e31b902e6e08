/*
 * Result of applying a hot reload delta: the per-module diagnostics.
 */
using System.Collections.Generic;

namespace JetBrains.Rider.Model;

public sealed record BackendApplyDeltaResult(List<BackendHotReloadApplyDeltaDiagnostic> Diagnostics);
