using System;
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Resources;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  /// <summary>
  /// Filters by count: the largest occurrence's connection count at most the value.
  /// </summary>
  public class SqlConnectionCountIssueTypeSuppressor : IIssueTypeSuppressor
  {
    public bool IsSuppressedByMessageIdFilter(Issue issue, IEnumerable<KeyValuePair<string, string>> parameters) =>
      MessageIdFilter.Matches(parameters, Strings.Suppress_AttributeMessageId_Count,
        value => MessageIdFilter.CountAtMost(issue.MaxOccurrence.Metric, value)) != false;

    public void GetIntentions(ICollection<Issue> issues, Action<string, string> onIntention)
    {
    }
  }
}
