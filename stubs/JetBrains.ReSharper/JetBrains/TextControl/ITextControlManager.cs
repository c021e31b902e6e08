// Stands in for the IDE's registry of the editors shown to the user.
using JetBrains.Collections.Viewable;

namespace JetBrains.TextControl;

public interface ITextControlManager
{
  IViewableSet<ITextControl> VisibleTextControls { get; }

  /// <summary>All open editors: the stand-in opens only visible ones.</summary>
  System.Collections.Generic.IEnumerable<ITextControl> TextControls => VisibleTextControls;
}
