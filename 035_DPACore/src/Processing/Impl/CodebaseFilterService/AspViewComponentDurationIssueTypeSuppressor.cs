using System;
using System.Collections.Generic;
using DPA.Core.Model;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  /// <summary>
  /// Issues of view component durations take no message id filters: the attribute suppresses them whatever its parameters, and
  /// only the action for the whole issue type is offered.
  /// </summary>
  public class AspViewComponentDurationIssueTypeSuppressor : IIssueTypeSuppressor
  {
    public bool IsSuppressedByMessageIdFilter(Issue issue, IEnumerable<KeyValuePair<string, string>> parameters) => true;

    public void GetIntentions(ICollection<Issue> issues, Action<string, string> onIntention)
    {
    }
  }
}
