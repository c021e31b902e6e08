/*
 * Adds five SQL count suspicions with metrics 5, 9, 1, 7 and 6 to a list capped at two, and
 * expects only the two highest, 9 then 7, to remain in that order.
 */
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Session.Impl;

namespace DPA.Core.Tests
{
  public class LimitedSuspicionListTests
  {
    [Fact]
    public void KeepsTheHighestMetricsUpToTheLimit()
    {
      var list = new LimitedSuspicionList(2);
      foreach (var count in new long[] { 5, 9, 1, 7, 6 })
        list.Add(new Suspicion<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>(IssueType.SqlCommandCount, default,
          new SqlCommandTextIssuePayload("SELECT 1"), new TotalCountOccurrencePayload(count)));

      Assert.Equal(new long[] { 9, 7 }, list.Suspicions.Select(s => s.Metric));
    }
  }
}
