// Stands in for the IDE's reference to one code issue found by solution-wide analysis.
namespace JetBrains.ReSharper.Daemon.SolutionAnalysis;

public sealed record IssuePointer(IssueType IssueType);
