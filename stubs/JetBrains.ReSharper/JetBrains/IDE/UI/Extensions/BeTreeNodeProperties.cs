// Stands in for the IDE's state of one row of a tree grid, such as whether it is selected.
using JetBrains.DataFlow;

namespace JetBrains.IDE.UI.Extensions;

public class BeTreeNodeProperties
{
  public IProperty<bool> Selected { get; } = new Property<bool>("Selected", false);
}
