using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model.UIAutomation
{
  /// <summary>
  /// The IDE model of the details view of an allocation or ASP.NET issue.
  /// </summary>
  public class BeAllocationIssueDetails : BeIssueDetails
  {
    public BeAllocationIssueDetails(object projectId, IconModel explainWithAiIcon) : base(projectId, explainWithAiIcon)
    {
    }

    public IViewableProperty<AllocationIssueDetailsData> Data { get; } = new ViewableProperty<AllocationIssueDetailsData>(null);
  }
}
