// The coverage summary of a document shown in its editor: state, whether outdated, and the tooltip.
namespace JetBrains.Rider.Model
{
  public sealed class RdDotCoverDocumentSummaryIndicator
  {
    public RdDotCoverDocumentSummaryIndicator(RdDotCoverDocumentSummaryStateType state, bool outdated, bool hasUnitTestingInfo, RichTextBlockModel toolTip)
    {
      State = state;
      Outdated = outdated;
      HasUnitTestingInfo = hasUnitTestingInfo;
      ToolTip = toolTip;
    }

    public RdDotCoverDocumentSummaryStateType State { get; }

    public bool Outdated { get; }

    public bool HasUnitTestingInfo { get; }

    public RichTextBlockModel ToolTip { get; }
  }
}
