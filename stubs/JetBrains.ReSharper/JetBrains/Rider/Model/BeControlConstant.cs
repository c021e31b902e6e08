// Stands in for the IDE's protocol description of data from a frontend control: the selected item ids of the control inside its enclosing control.
using System.Collections.Generic;

namespace JetBrains.Rider.Model;

public class BeControlConstant : RdDataConstant
{
  public BeControlConstant(string enclosingControlId, List<string> controlId)
  {
    EnclosingControlId = enclosingControlId;
    ControlId = controlId;
  }

  public string EnclosingControlId { get; }
  public List<string> ControlId { get; }
}
