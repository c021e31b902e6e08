// Stands in for the IDE's protocol description of a frontend control's selection when an action was invoked.
using System.Collections.Generic;

namespace JetBrains.Rider.Model;

public class BeControlTimestampModel : ActionTimestampModel
{
  public BeControlTimestampModel(string enclosingControlId, List<string> controlId)
  {
    EnclosingControlId = enclosingControlId;
    ControlId = controlId;
  }

  public string EnclosingControlId { get; }
  public List<string> ControlId { get; }
}
