using JetBrains.Collections.Viewable;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.Platform.DPA.Ide.Rider.Model.UIAutomation
{
  /// <summary>
  /// The IDE model of the details view of a database issue.
  /// </summary>
  public class BeSqlIssueDetails : BeIssueDetails
  {
    public BeSqlIssueDetails(object projectId, IconModel explainWithAiIcon) : base(projectId, explainWithAiIcon)
    {
    }

    public IViewableProperty<SqlIssueDetailsData> Data { get; } = new ViewableProperty<SqlIssueDetailsData>(null);
  }
}
