/*
 * Offers one shared outdate timeout for ASP issues. The method returns false with a zero timeout
 * when none is configured, and returns false for non-ASP types even though it still fills in the
 * timeout.
 */
using System;
using System.Linq;
using DPA.Core.Model;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation
{
  public abstract class OutdateSettingsBase : IOutdateSettings
  {
    public abstract IReadonlyProperty<TimeSpan?> AspIssuesOutdateTimeout { get; }

    public bool TryGetOutdateTimeout(IssueType issueType, out TimeSpan timeout)
    {
      if (!AspIssuesOutdateTimeout.Value.HasValue)
      {
        timeout = default(TimeSpan);
        return false;
      }

      timeout = AspIssuesOutdateTimeout.Value.Value;
      return IssueTypeEx.AspIssues.Contains(issueType);
    }
  }
}
