// The IDE model's details of an issue: its text and the highlighted ranges in it.
using System.Collections.Generic;

namespace JetBrains.Rider.Model
{
  public sealed class IssueDetailsInfo
  {
    public IssueDetailsInfo(string customInfo, List<IssueInfoHiglighting> highlightings)
    {
      CustomInfo = customInfo;
      Highlightings = highlightings;
    }

    public string CustomInfo { get; }

    public List<IssueInfoHiglighting> Highlightings { get; }
  }
}
