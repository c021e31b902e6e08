// Stands in for the IDE's UI model of a control shown by the frontend.
using JetBrains.DataFlow;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeControl
{
  public IProperty<bool> Enabled { get; } = new Property<bool>("Enabled", true);
}
