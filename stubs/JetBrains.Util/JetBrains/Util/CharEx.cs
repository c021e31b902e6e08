// Stands in for the platform's character helpers.
namespace JetBrains.Util;

public static class CharEx
{
  /// <summary>Whether the character may stand inside a C# identifier.</summary>
  public static bool IsIdentifierPart(this char c) => char.IsLetterOrDigit(c) || c == '_';
}
