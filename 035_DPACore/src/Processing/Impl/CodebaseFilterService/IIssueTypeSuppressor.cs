/*
 * Checks an issue against message-id filter parameters and produces intentions for a group of
 * issues.
 */
using System.Collections.Generic;
using DPA.Core.Model;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  public interface IIssueTypeSuppressor
  {
    bool IsSuppressedByMessageIdFilter(Issue issue, IEnumerable<KeyValuePair<string, string>> parameters);

    /// <summary>
    /// Intentions come back through a two-string callback rather than as a returned collection.
    /// </summary>
    void GetIntentions(ICollection<Issue> issues, System.Action<string, string> onIntention);
  }
}
