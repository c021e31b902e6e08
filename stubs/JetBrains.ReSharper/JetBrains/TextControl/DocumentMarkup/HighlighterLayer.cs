// Stands in for the IDE's layers of editor highlighters: a higher layer is drawn over a lower one.
// The layers are int constants (usable in attributes and sums) and a layer is also a value of its own type.

namespace JetBrains.TextControl.DocumentMarkup;

public readonly record struct HighlighterLayer(int Value)
{
  public const int DEFAULT = 0;

  public const int ADDITIONAL_SYNTAX = 1000;

  public const int WARNING = 2000;

  public const int ERROR = 3000;

  public const int CARET = 4000;

  public const int IDE_TOP = 5000;

  public static implicit operator HighlighterLayer(int value) => new(value);

  public static implicit operator int(HighlighterLayer layer) => layer.Value;
}
