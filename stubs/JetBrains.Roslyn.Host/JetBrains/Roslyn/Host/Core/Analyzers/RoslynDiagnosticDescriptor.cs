// Stands in for the worker library's description of an analyzer diagnostic.
using JetBrains.Roslyn.Common.Models;

namespace JetBrains.Roslyn.Host.Core.Analyzers;

public sealed record RoslynDiagnosticDescriptor(string DiagnosticDescriptorId, string Title, string Description, string HelpLinkUrl, RdRoslynSeverity DefaultSeverity);
