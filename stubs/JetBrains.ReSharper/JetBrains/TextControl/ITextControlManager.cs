// Stands in for the IDE's registry of the editors shown to the user.
using JetBrains.Collections.Viewable;

namespace JetBrains.TextControl;

public interface ITextControlManager
{
  IViewableSet<ITextControl> VisibleTextControls { get; }
}
