// Stands in for the coverage engine's notices about solution coverage: progress (no type) and warnings or errors.
using JetBrains.DataFlow;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

public interface ISolutionCoverageNotificationsSink
{
  IListEvents<(NotificationType type, string message)> Notifications { get; }
}
