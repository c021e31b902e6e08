// Stands in for the IDE's question whether a solution-wide issue came from Roslyn analyzers.
using JetBrains.ReSharper.Daemon.SolutionAnalysis;

namespace JetBrains.Rider.Backend.Features.SolutionAnalysis;

public interface ISolutionAnalysisIssueClassifier
{
  bool IsIssueFromRoslyn(IssuePointer ptr);
}
