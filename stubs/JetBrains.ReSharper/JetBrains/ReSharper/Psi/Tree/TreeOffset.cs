// Stands in for the IDE's offset in the text of a syntax tree.

namespace JetBrains.ReSharper.Psi.Tree;

public readonly record struct TreeOffset(int Offset)
{
  public static TreeOffset operator +(TreeOffset offset, int delta) => new(offset.Offset + delta);

  public static TreeOffset operator -(TreeOffset offset, int delta) => new(offset.Offset - delta);

  public static int operator -(TreeOffset offset, TreeOffset other) => offset.Offset - other.Offset;

  public static bool operator >=(TreeOffset offset, TreeOffset other) => offset.Offset >= other.Offset;

  public static bool operator <=(TreeOffset offset, TreeOffset other) => offset.Offset <= other.Offset;
}
