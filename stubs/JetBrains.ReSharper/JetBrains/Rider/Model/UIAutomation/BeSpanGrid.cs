// Stands in for the IDE's UI model of a grid whose rows hold controls side by side.
using System.Collections.Generic;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeSpanGrid : BeControl
{
  public List<BeControl[]> Rows { get; } = new();

  public BeSpanGrid AddColumnElementToNewRow(BeControl control, BeSizingType size) => AddColumnElementsToNewRow(control);

  public BeSpanGrid AddColumnElementsToNewRow(params BeControl[] controls)
  {
    Rows.Add(controls);
    return this;
  }
}
