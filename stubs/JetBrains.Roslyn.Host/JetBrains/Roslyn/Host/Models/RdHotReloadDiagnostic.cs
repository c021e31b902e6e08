// Stands in for the Roslyn worker's hot reload protocol model: a diagnostic of an edit.
using System;

namespace JetBrains.Roslyn.Host.Models;

public sealed record RdHotReloadDiagnostic(Guid ProjectGuid, string DiagnosticId, string Message, string FilePath, RdCoords Coords);
