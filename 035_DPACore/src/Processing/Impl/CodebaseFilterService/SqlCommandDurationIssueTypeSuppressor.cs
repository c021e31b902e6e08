/*
 * Decides whether a suppress attribute's message id covers an SQL command duration issue, looking
 * only at Command parameters.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Resources;
using SqlCommandDurationIssue = DPA.Core.Model.Issue<DPA.Core.Model.Issues.SqlCommandTextIssuePayload, DPA.Core.Model.Issues.DurationOccurrencePayload>;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  /// <summary>
  /// Filters by command text (substring).
  /// </summary>
  public class SqlCommandDurationIssueTypeSuppressor : IIssueTypeSuppressor
  {
    /// <summary>
    /// Without a Command parameter every such issue is suppressed. With several, one case-sensitive
    /// substring hit is enough, and Count parameters are ignored.
    /// </summary>
    public bool IsSuppressedByMessageIdFilter(Issue issue, IEnumerable<KeyValuePair<string, string>> parameters) =>
      MessageIdFilter.Matches(parameters, Strings.Suppress_AttributeMessageId_Command,
        ((SqlCommandDurationIssue)issue).ConcretePayload.CommandText.Contains) != false;

    public void GetIntentions(ICollection<Issue> issues, Action<string, string> onIntention)
    {
    }
  }
}
