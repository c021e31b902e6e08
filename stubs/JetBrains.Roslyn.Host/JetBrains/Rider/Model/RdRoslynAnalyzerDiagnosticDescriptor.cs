// Stands in for the IDE frontend's model of an analyzer diagnostic node: its texts, severities, id and place in the tree.
using JetBrains.Roslyn.Common.Models;

namespace JetBrains.Rider.Model;

public sealed record RdRoslynAnalyzerDiagnosticDescriptor(string Title, string Description, string HelpLinkUrl, RdRoslynSeverity CustomSeverity, RdRoslynSeverity DefaultSeverity,
  string Id, RdProjectModelItemLocation Location);
