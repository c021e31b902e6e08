// Stands in for the coverage engine's notices about solution coverage.
using JetBrains.DataFlow;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

[SolutionComponent]
public class SolutionCoverageNotificationsSink : ISolutionCoverageNotificationsSink
{
  public IListEvents<(NotificationType type, string message)> Notifications { get; } = new ListEvents<(NotificationType type, string message)>("Notifications");
}
