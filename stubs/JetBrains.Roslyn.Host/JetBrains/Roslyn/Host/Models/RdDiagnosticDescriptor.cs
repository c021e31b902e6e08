// Stands in for the Roslyn worker's model: a diagnostic an analyzer reports, as the settings list it.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdDiagnosticDescriptor(string DiagnosticDescriptorId, string Title, string Category, string Description, bool IsEnc);
