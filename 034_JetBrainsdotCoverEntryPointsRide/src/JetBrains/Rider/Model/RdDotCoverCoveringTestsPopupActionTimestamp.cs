// The covering tests popup's tests at the time the frontend invoked an action: all of them and the selected ones.
using System.Collections.Generic;

namespace JetBrains.Rider.Model
{
  public class RdDotCoverCoveringTestsPopupActionTimestamp : ActionTimestampModel
  {
    public RdDotCoverCoveringTestsPopupActionTimestamp(List<RdDotCoverCoveringTestId> allTests, List<RdDotCoverCoveringTestId> selectedTests)
    {
      AllTests = allTests;
      SelectedTests = selectedTests;
    }

    public List<RdDotCoverCoveringTestId> AllTests { get; }

    public List<RdDotCoverCoveringTestId> SelectedTests { get; }
  }
}
