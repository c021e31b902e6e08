// Stands in for the IDE's caret of an editor: its line, counted from 1.

namespace JetBrains.TextControl;

public sealed class TextControlCaret
{
  public int Line { get; private set; } = 1;

  public void MoveToLine(int line) => Line = line;

  /// <summary>The caret's offset in the document: the stand-in editor places its caret by line only, so it has none (-1).</summary>
  public int Offset() => -1;
}
