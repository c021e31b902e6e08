/*
 * Keeps a live, filtered copy of the issues that are over threshold, holding only those that pass
 * the user's current include and exclude filters. Each change of filter state is handled on the
 * given scheduler, which builds a new predicate and stores it in a property. The source dictionary
 * flows into the local dictionary through that property. IssuesFilterLogic does the matching. An
 * issue passes when at least one user-code frame matches an include filter (or there are no
 * include filters) and no user-code frame matches any exclude filter. Patterns are compared either
 * whole or with '*' wildcards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.SolutionComponents;
using DPA.Core.Util;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing.Impl
{
  // ReSharper disable once ClassNeverInstantiated.Global
  [UsedImplicitly]
  public class IssuesFilterService : IIssuesFilterService
  {
    private static readonly ILogger ourLog = Logger.GetLogger<IssuesFilterService>();

    public IssuesFilterService(IActualIssuesOverThreshold issuesSource, IFilterSettings filterSettings,
      [NotNull] ITaskScheduler bindFilterScheduler, Lifetime lifetime)
    {
      // The predicate rebuilds scheduled below are bound to this async lifetime, which is derived
      // from the component lifetime.
      var asyncLifetime = new AsyncLifetime(lifetime, "IssuesFilterService");

      var actualIssues = new DictionaryEvents<IssueId, Issue>("IssuesFilterService.ActualIssues") {SuppressItemErrors = true};

      ActualIssues = actualIssues;
      // The processing state is passed through from the source unchanged, so filtering reports no
      // state of its own.
      State = issuesSource.State;

      // This property has no predicate until the first filter state has been handled on the
      // scheduler.
      var filteringPredicate = new Property<Func<Issue, bool>>("IssuesFilterService.Predicate");
      filterSettings.FilterState.AdviseNotNull(lifetime, s =>
      {
        bindFilterScheduler.Schedule(asyncLifetime, ct =>
        {
          // The lambda captures s, the state from this notification, so a later change replaces
          // the predicate rather than altering this one.
          var predicate = filteringPredicate.Value = i => IssuesFilterLogic.PassFilter(s, i);
          return predicate;
        });
      });

      // Bound for the component lifetime, so the filtered flow stops when the component
      // lifetime terminates.
      issuesSource.ActualIssues.FlowIntoFiltered(lifetime, actualIssues, filteringPredicate, ourLog);
    }

    [NotNull]
    public IDictionaryEvents<IssueId, Issue> ActualIssues { get; }

    public IAsyncDataProvider<ProcessingState> State { get; }
  }

  public static class IssuesFilterLogic
  {
    /// <summary>
    /// A null issue never passes, and both checks must succeed.
    /// </summary>
    public static bool PassFilter(FilterState filterState, Issue issue)
    {
      if (issue == null)
        return false;

      return PassIncludeFilter(filterState.Include, issue) && PassExcludeFilter(filterState.Exclude, issue);
    }

    /// <summary>
    /// Frames that are not user code are ignored. If an issue has no user-code frames, All over an
    /// empty sequence is true, so the issue always passes the exclude check.
    /// </summary>
    private static bool PassExcludeFilter(IReadOnlyList<IssueFilter> filters, Issue issue)
    {
      if (filters.IsEmpty())
        return true;

      return issue.StackTrace.StackFrames.Where(f => f != null && f.IsUserCode)
        .All(frame => PassExcludeFilter(frame.Method, issue.LastOccurrence.SessionInfo, filters));
    }

    /// <summary>
    /// Here Any over an empty sequence is false, so an issue without user-code frames fails
    /// whenever include filters exist.
    /// </summary>
    private static bool PassIncludeFilter([NotNull] IReadOnlyList<IssueFilter> filters, [NotNull] Issue issue)
    {
      if (filters.IsEmpty())
        return true;

      return issue.StackTrace.StackFrames.Where(f => f != null && f.IsUserCode)
        .Any(frame => PassIncludeFilter(frame.Method, issue.LastOccurrence.SessionInfo, filters));
    }

    private static bool PassIncludeFilter(Method method, SessionInfo sessionInfo, IReadOnlyList<IssueFilter> filters)
      => filters.Any(filter => MatchesFilter(method, sessionInfo, filter));

    private static bool PassExcludeFilter(Method method, SessionInfo sessionInfo, IReadOnlyList<IssueFilter> filters)
      => filters.All(filter => !MatchesFilter(method, sessionInfo, filter));

    /// <summary>
    /// The fields of one filter are ANDed, and a field of exactly "*" is skipped. Process and
    /// module names are compared ignoring case, while type and method names are case-sensitive.
    /// </summary>
    private static bool MatchesFilter(Method method, SessionInfo sessionInfo, IssueFilter filter)
    {
      if (!MatchesAny(filter.ProcessName))
      {
        if (!ProcessNameMatches(sessionInfo, filter))
          return false;
      }

      if (!MatchesAny(filter.ModuleName))
      {
        if (!MatchesPattern(filter.ModuleName, method.Module.Name, false))
          return false;
      }

      // Module was already checked against the frame's own method. Namespace, type and name come
      // from AsyncDeclarationMethod when it is non-null.
      method = method.AsyncDeclarationMethod ?? method;

      if (!MatchesAny(filter.NamespaceAndType))
      {
        if (!MatchesPattern(filter.NamespaceAndType, method.NameParts.NamespaceAndType))
          return false;
      }

      if (!MatchesAny(filter.MethodName))
      {
        if (!MatchesPattern(filter.MethodName, method.NameParts.Name))
          return false;
      }

      return true;
    }

    private static bool ProcessNameMatches(SessionInfo sessionInfo, IssueFilter filter)
    {
      var processName = GetProcessNameFromSession(sessionInfo);
      return MatchesPattern(filter.ProcessName, processName, false);
    }

    /// <summary>
    /// Appending '*' turns the text into a prefix match: "Foo" becomes "Foo*" and matches "FooBar",
    /// and an empty pattern becomes "*" and matches everything.
    /// </summary>
    public static IReadOnlyList<string> FilterCompletion([NotNull] string pattern,
      IReadOnlyCollection<string> completion, bool caseSensitive = true)
    {
      if (!pattern.EndsWith("*"))
        pattern += "*";

      return completion.Where(a => MatchesPattern(pattern, a, caseSensitive)).ToReadonlyList();
    }

    [Pure]
    public static bool MatchesAny([NotNull] string pattern)
    {
      // Only the exact string "*" counts; "**" is not treated as any here, though its regex still
      // matches every input.
      return pattern == "*";
    }

    [Pure]
    // Works like the Windows file search: a simple pattern without "*" does full match,
    // a pattern is interpreted as regex if it contains at least one "*", and all '*' chars are wildcards.
    public static bool MatchesPattern([NotNull] string pattern, [NotNull] string input, bool caseSensitive = true)
    {
      var isSimplePattern = !pattern.Contains('*');
      if (isSimplePattern)
        return string.Equals(pattern, input, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);

      var escapedPattern = Regex.Escape(pattern);
      // Other regex characters stay literal after escaping. Example: "*.Tests" escapes to
      // "\*\.Tests", which becomes "^.*\.Tests$".
      var regexPattern = "^" + escapedPattern.Replace(@"\*", ".*") + "$";
      try
      {
        return Regex.IsMatch(input, regexPattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
      }
      catch (RegexMatchTimeoutException e)
      {
        Logger.LogException(e);
        return true;
      }
    }

    [Pure]
    public static string GetProcessNameFromSession(SessionInfo sessionInfo)
    {
      return sessionInfo.Name;
    }
  }
}
