// Stands in for the editor's handler of the mouse hovering over a gutter mark.
namespace JetBrains.TextControl.DocumentMarkup;

public interface IGutterMarkHoverHandler
{
}
