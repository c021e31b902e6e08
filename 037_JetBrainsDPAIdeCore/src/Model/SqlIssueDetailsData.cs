using System.Collections.Generic;
using JetBrains.Rider.Model;

namespace JetBrains.Platform.DPA.Ide.Rider.Model.UIAutomation
{
  /// <summary>
  /// What the details view of a database issue shows: its connection string or command text besides the issue's text.
  /// </summary>
  public sealed record SqlIssueDetailsData(string ConnectionString, string CommandText, object ProjectId, string IssueName,
    string IssueDescription, string CustomInfo, List<IssueInfoHiglighting> Highlightings, string Stacktrace);
}
