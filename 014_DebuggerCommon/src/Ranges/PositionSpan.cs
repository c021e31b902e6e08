namespace Debugger.Common.Ranges
{
  /// <summary>
  /// A span of source text, from a start line and column to an end line and column.
  /// </summary>
  public readonly record struct PositionSpan(int StartLine, int StartColumn, int EndLine, int EndColumn);
}
