// Stands in for the worker library's severity choice of the settings: the severity, its text and its colour.
using System.Windows.Media;

namespace JetBrains.Roslyn.Host.Core.Severity;

public sealed record RoslynSeverityOption(RoslynCustomSeverity Severity, string Display, Color Color);
