/*
 * Exposes the total, allocation, SQL and ASP issue counts of IssuesThrottlingCounts as a single
 * provider of IssuesCounts values, so consumers read all four numbers together as one value.
 */
using System.Collections.Concurrent;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.SolutionComponents;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DPA.Ide.Core.DpaSolutionScope;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core.DpaPresentationScope;

[UsedImplicitly]
public class IndicatorIssuesCount(
    IShellLocks shellLocks,
    IssuesThrottlingCounts issuesThrottlingCounts,
    Lifetime lifetime)
{
    /// <summary>
    /// A snapshot of the four counts. As a readonly record struct it compares by value, so two
    /// snapshots with the same numbers are equal.
    /// </summary>
    public readonly record struct IssuesCounts(
        int IssuesCount,
        int AllocationIssuesCount,
        int SqlIssuesCount,
        int AspIssuesCount);

    /// <summary>
    /// Built once, at construction, from the four providers. The lambda maps them by position, so
    /// the argument order must match the record's field order.
    /// </summary>
    public IDataProvider<IssuesCounts> Count { get; } =
        issuesThrottlingCounts.TotalIssuesCount.Combine(
            issuesThrottlingCounts.AllocationIssuesCount,
            issuesThrottlingCounts.SqlIssuesCount,
            issuesThrottlingCounts.AspIssuesCount,
            (issuesCount, allocationIssuesCount, sqlIssuesCount, aspIssuesCount) => new IssuesCounts(
                issuesCount,
                allocationIssuesCount,
                sqlIssuesCount,
                aspIssuesCount));
}
