// Stands in for the platform's range of offsets in a text, end excluded.

namespace JetBrains.Util;

public readonly record struct TextRange(int StartOffset, int EndOffset)
{
  /// <summary>The empty range at the offset.</summary>
  public TextRange(int offset) : this(offset, offset)
  {
  }

  public static readonly TextRange InvalidRange = new(-1, -1);

  public bool ContainedIn(TextRange other) => other.StartOffset <= StartOffset && EndOffset <= other.EndOffset;

  public bool IsEmpty => StartOffset == EndOffset;

  public int Length => EndOffset - StartOffset;

  public bool IsValid => StartOffset >= 0 && StartOffset <= EndOffset;

  public override string ToString() => $"({StartOffset}-{EndOffset})";
}
