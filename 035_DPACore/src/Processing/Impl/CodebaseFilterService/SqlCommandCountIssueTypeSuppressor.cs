/*
 * Decides whether a suppress attribute's message id covers an SQL command count issue. The Command
 * check and the Count check run separately, and neither may fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Resources;
using SqlCommandCountIssue = DPA.Core.Model.Issue<DPA.Core.Model.Issues.SqlCommandTextIssuePayload, DPA.Core.Model.Issues.TotalCountOccurrencePayload>;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  /// <summary>
  /// Filters by command text (substring) and by count (the largest occurrence's execution count at most the value).
  /// </summary>
  public class SqlCommandCountIssueTypeSuppressor : IIssueTypeSuppressor
  {
    public bool IsSuppressedByMessageIdFilter(Issue issue, IEnumerable<KeyValuePair<string, string>> parameters)
    {
      var commandIssue = (SqlCommandCountIssue)issue;
      // Materialized because the parameters, which may come from a lazy query, are scanned twice.
      var list = parameters.ToList();
      // A missing parameter gives null and passes. For example, "Command: UPDATE; Count: 10" on
      // text containing UPDATE, with a largest metric of 12, gives true and false, so the issue is
      // not suppressed.
      return MessageIdFilter.Matches(list, Strings.Suppress_AttributeMessageId_Command, commandIssue.ConcretePayload.CommandText.Contains) != false
             && MessageIdFilter.Matches(list, Strings.Suppress_AttributeMessageId_Count, value => MessageIdFilter.CountAtMost(commandIssue.MaxConcreteOccurrence.Metric, value)) != false;
    }

    public void GetIntentions(ICollection<Issue> issues, Action<string, string> onIntention)
    {
    }
  }
}
