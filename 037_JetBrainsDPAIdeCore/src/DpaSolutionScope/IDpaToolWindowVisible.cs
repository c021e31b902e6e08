using JetBrains.Annotations;
using JetBrains.Collections.Viewable;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope
{
  public interface IDpaToolWindowVisible
  {
    /// <summary>
    /// Returns the visibility state of the DPA tool window.
    /// </summary>
    IReadonlyProperty<bool> IsToolWindowVisible { get; }
  }
}
