// Stands in for the utility library's string cutting helpers around a separator's last occurrence.
namespace JetBrains.Util;

public static class StringSubstringEx
{
  /// <summary>The part before the last separator, or the whole string when there is none.</summary>
  public static string SubstringBeforeLast(this string text, string separator)
  {
    var index = text.LastIndexOf(separator, System.StringComparison.Ordinal);
    return index < 0 ? text : text[..index];
  }

  /// <summary>The part after the last separator, or an empty string when there is none.</summary>
  public static string SubstringAfterLast(this string text, string separator)
  {
    var index = text.LastIndexOf(separator, System.StringComparison.Ordinal);
    return index < 0 ? string.Empty : text[(index + separator.Length)..];
  }
}
