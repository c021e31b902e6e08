/*
 * Timeouts for treating issues as outdated, looked up per issue type; the ASP.NET timeout may be
 * unset.
 */
using System;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation
{
    public interface IOutdateSettings
    {
        IReadonlyProperty<TimeSpan?> AspIssuesOutdateTimeout { get; }
        bool TryGetOutdateTimeout(Model.IssueType issueType, out TimeSpan timeout);
    }
}
