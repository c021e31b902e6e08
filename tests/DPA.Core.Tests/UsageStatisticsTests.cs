/*
 * Checks that solution statistics, passed through the DPA usages collector to a recording logger,
 * write each issue type's event only once however often it is reported, and log navigation from a
 * stacktrace as an event of its own.
 */
using DPA.Core.Model;
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;

namespace DPA.Core.Tests
{
  public class UsageStatisticsTests
  {
    [Fact]
    public void EachIssueTypeReachesTheEventLogOnce()
    {
      var logger = new FeatureUsageLogger();
      var statistics = new SolutionStatistics(new DpaUsagesCollector(logger));
      statistics.IssueActual(IssueType.AllocationLoh);
      // The repeated type adds nothing: the expected log below names AllocationLoh once.
      statistics.IssueActual(IssueType.AllocationLoh);
      statistics.IssueActual(IssueType.SqlCommandCount);

      Assert.Equal(new[] { "dotnet.dpa.IssuesActual(AllocationLoh)", "dotnet.dpa.IssuesActual(SqlCommandCount)" }, logger.Logged);
    }

    [Fact]
    public void NavigationFromAStacktraceIsLoggedAsItsOwnEvent()
    {
      var logger = new FeatureUsageLogger();
      new SolutionStatistics(new DpaUsagesCollector(logger)).NavigateFromStacktraceAction(IssueType.AllocationLoh);

      Assert.Equal(new[] { "dotnet.dpa.NavigateFromStacktraceAction(AllocationLoh)" }, logger.Logged);
    }
  }
}
