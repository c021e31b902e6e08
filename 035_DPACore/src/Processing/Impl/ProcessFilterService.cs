/*
 * Decides from a process name alone whether a process passes the current filter settings. Each
 * filter state change rebuilds an include list and an exclude list of process-name patterns.
 * PassFilter then needs an include match and no exclude match, with names compared ignoring case.
 */
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using DPA.Core.SolutionComponents;

namespace DPA.Core.Processing.Impl
{
  // ReSharper disable once ClassNeverInstantiated.Global
  [UsedImplicitly]
  public class ProcessFilterService : IProcessFilterService
  {
    /// <summary>
    /// Null means every process passes the include check.
    /// </summary>
    private List<string> myIncludeList;
    private List<string> myExcludeList;

    public ProcessFilterService(IFilterSettings filterSettings,
      Lifetime lifetime)
    {
      filterSettings.FilterState.Advise(lifetime, SetFilter);
    }

    private void SetFilter(FilterState filterState)
    {
      // Example: include filters with process names "*" and "app*" give null, because one matches
      // any process. Filters "app*" and "svc" give ["app*", "svc"], whatever their other fields
      // say.
      myIncludeList = filterState.Include.Count == 0 || filterState.Include.Any(MatchesAnyProcess)
        ? null
        : filterState.Include.Select(filter => filter.ProcessName).ToList();
      // Only exclude filters that set a process and leave module, method and type as "*" apply
      // here. Other exclude filters only drop issues with matching frames, not whole processes.
      myExcludeList = filterState.Exclude.Where(IsProcessOnlyFilter)
        .Select(filter => filter.ProcessName).ToList();
    }

    private static bool MatchesAnyProcess(IssueFilter issueFilter)
      => IssuesFilterLogic.MatchesAny(issueFilter.ProcessName);

    private static bool IsProcessOnlyFilter(IssueFilter issueFilter)
    {
      return !IssuesFilterLogic.MatchesAny(issueFilter.ProcessName) &&
             IssuesFilterLogic.MatchesAny(issueFilter.ModuleName) &&
             IssuesFilterLogic.MatchesAny(issueFilter.MethodName) &&
             IssuesFilterLogic.MatchesAny(issueFilter.NamespaceAndType);
    }

    private bool PassIncludeFilter(string processName) =>
      myIncludeList == null || myIncludeList.Any(pattern => IssuesFilterLogic.MatchesPattern(pattern, processName, false));

    private bool PassExcludeFilter(string processName) =>
      myExcludeList.All(pattern => !IssuesFilterLogic.MatchesPattern(pattern, processName, false));

    public bool PassFilter(string processName) =>
      PassIncludeFilter(processName) && PassExcludeFilter(processName);
  }
}
