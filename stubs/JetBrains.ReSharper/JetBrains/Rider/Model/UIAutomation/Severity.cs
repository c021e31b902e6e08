// Stands in for the IDE's UI model of a severity control: the severities offered (none for an on/off switch) and the chosen one's number.
using System.Collections.Generic;
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model.UIAutomation;

public class Severity : BeControl
{
  public Severity(List<SeverityElement> options, bool hasSeverities)
  {
    Options = options;
    HasSeverities = hasSeverities;
  }

  public List<SeverityElement> Options { get; }

  public bool HasSeverities { get; }

  public IViewableProperty<int> Value { get; } = new ViewableProperty<int>(0);
}
