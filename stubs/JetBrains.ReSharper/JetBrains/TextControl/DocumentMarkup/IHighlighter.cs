// Stands in for the IDE's highlighter placed in an editor.

namespace JetBrains.TextControl.DocumentMarkup;

public interface IHighlighter
{
}
