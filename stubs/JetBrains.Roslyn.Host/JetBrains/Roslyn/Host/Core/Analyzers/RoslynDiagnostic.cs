// Stands in for the worker library's diagnostic an analyzer can report.
namespace JetBrains.Roslyn.Host.Core.Analyzers;

public sealed record RoslynDiagnostic(RoslynDiagnosticDescriptor Descriptor);
