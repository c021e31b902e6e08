// Stands in for the Roslyn worker's hot reload protocol model: a module's message on applying a delta.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdApplyDeltaDiagnostic(string ModuleName, string Message);
