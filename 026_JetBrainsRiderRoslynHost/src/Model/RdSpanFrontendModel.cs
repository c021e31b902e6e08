/*
 * A text range given by start and end line and column.
 */
namespace JetBrains.Rider.Model
{
  public sealed record RdSpanFrontendModel(int StartLine, int StartColumn, int EndLine, int EndColumn);
}
