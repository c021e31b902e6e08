using System.Collections.Generic;

namespace JetBrains.Rider.Model.UIAutomation
{
  /// <summary>
  /// What the details view of an allocation or ASP.NET issue shows.
  /// </summary>
  public sealed record AllocationIssueDetailsData(string IssueName, string IssueDescription, string CustomInfo,
    List<IssueInfoHiglighting> Highlightings, string Stacktrace);
}
