/*
 * Decides whether a SQL record count issue matches a message-id suppression filter and proposes
 * such filters. Command-text and count parameters are each evaluated into a tri-state result, and
 * GetIntentions offers up to three count filters for the command texts with the largest record
 * counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Resources;
using JetBrains.Annotations;
using JetBrains.Collections;
using SqlRecordCountIssue = DPA.Core.Model.Issue<DPA.Core.Model.Issues.SqlCommandTextIssuePayload, DPA.Core.Model.Issues.SqlRecordCountOccurrencePayload>;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  public class SqlRecordCountIssueTypeSuppressor : IIssueTypeSuppressor
  {
    /// <summary>
    /// Each filter kind is null when absent, false when present with no matching value, and true
    /// once any value matched. The issue is suppressed when neither kind is false. Example: a
    /// command value that does not match plus count "100" against metric 50 gives false and true,
    /// so not suppressed. With no recognized parameters both stay null and the result is true.
    /// </summary>
    public bool IsSuppressedByMessageIdFilter(
      Issue                                                                         issue,
      IEnumerable<KeyValuePair<string, string>> parameters)
    {
      // The cast throws if the issue is not a SQL record count issue, so callers must pass only
      // that type.
      var sqlRecordCountIssue             = (SqlRecordCountIssue)issue;
      var getSuppressedByCommandTextFilter = (bool?)null;
      var getSuppressedByCountFilter = (bool?)null;

      foreach (var (name, value) in parameters)
      {
        if (name == Strings.Suppress_AttributeMessageId_Command)
        {
          // ??= turns null into false on the first parameter of this kind; once true, later values
          // of the kind are not checked.
          if ((getSuppressedByCommandTextFilter ??= false) == false
              && SuppressedByCommandTextFilter(sqlRecordCountIssue, value))
          {
            getSuppressedByCommandTextFilter = true;
          }
        }
        else if (name == Strings.Suppress_AttributeMessageId_Count)
        {
          if ((getSuppressedByCountFilter ??= false) == false
              && SuppressedByCountFilter(sqlRecordCountIssue, value))
          {
            getSuppressedByCountFilter = true;
          }
        }
      }

      return getSuppressedByCommandTextFilter != false
             && getSuppressedByCountFilter != false;
    }
    private static bool SuppressedByCountFilter(
      SqlRecordCountIssue issue,
      string              sizeFilterValue)
    {
      // A non-numeric value never matches. Example: "100" with a maximum metric of 80 matches,
      // since 80 <= 100.
      return int.TryParse(sizeFilterValue, out var parsedSizeFilterValue)
             && issue.MaxConcreteOccurrence.Metric <= parsedSizeFilterValue;
    }

    private static bool SuppressedByCommandTextFilter(
      SqlRecordCountIssue issue,
      string              typeFilterValue)
    {
      // Ordinal, case-sensitive substring test on the command text.
      return issue.ConcretePayload.CommandText.Contains(typeFilterValue);
    }

    /// <summary>
    /// Issues are grouped by command text, and each group gets the maximum and the sum of
    /// MaxRecordCount. The three groups with the largest sums each yield one intention built from
    /// the group maximum. Example: totals 500, 300, 200 and 50 yield intentions for the first three
    /// only.
    /// </summary>
    public void GetIntentions(ICollection<Issue> issues, Action<string, string> onIntention)
    {
      foreach (var group in issues
                 .OfType<SqlRecordCountIssue>()
                 .GroupBy(a => new { a.ConcretePayload.CommandText }, a => a,
                   (k, v) => new
                   {
                     Key = k,
                     maxAmount = v.Max(a => a.MaxConcreteOccurrence.Payload.MaxRecordCount),
                     totalAmount = v.Sum(i => i.MaxConcreteOccurrence.Payload.MaxRecordCount)
                   })
                 .OrderByDescending(a => a.totalAmount)
                 .Take(3))
      {
        var filterActionText = string.Format(Strings.Suppress_SqlRecordCountActionText_Template, group.maxAmount);
        // The group maximum is cast to int to build the count-filter message id.
        onIntention(filterActionText, GenerateMessageId(IssueType.SqlRecordCount, (int)group.maxAmount));
      }
    }

    [CanBeNull]
    private static string GenerateMessageId(
      IssueType issueType,
      int? size = null)
    {
      // Only SqlRecordCount produces an id, in the form count attribute name, colon, space, size;
      // a null size returns null and any other type throws.
      switch (issueType)
      {
        case IssueType.SqlRecordCount:
        {
          if (size == null)
            return null;

          return $"{Strings.Suppress_AttributeMessageId_Count}: {size.Value}";
        }

        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
