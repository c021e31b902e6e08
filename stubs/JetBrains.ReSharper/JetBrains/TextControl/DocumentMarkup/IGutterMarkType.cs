// Stands in for the IDE's kind of mark in the editor's gutter.

namespace JetBrains.TextControl.DocumentMarkup;

public interface IGutterMarkType
{
}
