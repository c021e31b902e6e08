/*
 * Marks a solution-analysis issue as coming from Roslyn by looking only at its issue type's group
 * id.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;
using JetBrains.Rider.Backend.Env;
using JetBrains.ReSharper.Daemon.SolutionAnalysis;
using JetBrains.Rider.Backend.Features.SolutionAnalysis;

namespace JetBrains.Rider.Roslyn.Host.Daemon
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  [ZoneMarker(typeof(IRiderFeatureZone), typeof(SweaZone))]
    public class RoslynIssueClassifier : ISolutionAnalysisIssueClassifier
    {
      public bool IsIssueFromRoslyn(IssuePointer ptr)
      {
        // String equality is ordinal and case-sensitive, so any other spelling of the group id
        // returns false.
        return ptr.IssueType.GroupId == "RoslynAnalyzers";
      }
    }
}
