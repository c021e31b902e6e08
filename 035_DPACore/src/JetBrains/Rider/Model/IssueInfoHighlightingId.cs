// The IDE model's kind of a highlighted range of an issue's details text.

namespace JetBrains.Rider.Model
{
  public enum IssueInfoHighlightingId
  {
    UNKNOWN,
    ERROR,
    WARNING,
    VALUE
  }
}
