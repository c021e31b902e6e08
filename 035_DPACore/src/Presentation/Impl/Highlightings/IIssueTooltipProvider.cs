/*
 * Builds one rich-text tooltip for a set of issues, and may return null.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.Annotations;
using JetBrains.UI.RichText;

namespace DPA.Core.Presentation.Impl.Highlightings
{
    public interface IIssueTooltipProvider
    {
        [CanBeNull] RichText GetTooltip(IEnumerable<Issue> issues);
    }
}
