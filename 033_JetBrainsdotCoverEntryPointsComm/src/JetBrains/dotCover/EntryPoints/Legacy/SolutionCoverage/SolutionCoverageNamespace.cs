// Holds the namespace JetBrains.dotCover.EntryPoints.Legacy.SolutionCoverage, which the entry points import without taking a type from it.
namespace JetBrains.dotCover.EntryPoints.Legacy.SolutionCoverage
{
  public static class SolutionCoverageNamespace
  {
  }
}
