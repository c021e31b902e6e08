// Stands in for the coverage engine's kinds of notice about solution coverage.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

public enum NotificationType
{
  None,
  Warning,
  Error
}
