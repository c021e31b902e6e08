// The covering tests popup's tests that the frontend hands to an action: all of them and the selected ones.
using System.Collections.Generic;

namespace JetBrains.Rider.Model
{
  public class RdDotCoverCoveringTestsPopupDataConstant : RdDataConstant
  {
    public RdDotCoverCoveringTestsPopupDataConstant(List<RdDotCoverCoveringTestId> allTests, List<RdDotCoverCoveringTestId> selectedTests)
    {
      AllTests = allTests;
      SelectedTests = selectedTests;
    }

    public List<RdDotCoverCoveringTestId> AllTests { get; }

    public List<RdDotCoverCoveringTestId> SelectedTests { get; }
  }
}
