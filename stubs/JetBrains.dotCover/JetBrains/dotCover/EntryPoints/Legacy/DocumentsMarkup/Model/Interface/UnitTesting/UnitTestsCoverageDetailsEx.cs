// Stands in for the coverage engine's counts derived from a statement's coverage by tests.

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;

public static class UnitTestsCoverageDetailsEx
{
  public static int GetSucceedTestsCount(this IUnitTestsCoverageDetails details) => details.TotalTestsCount - details.FailedTestsCount;
}
