// Stand-in for the platform's string extensions.
namespace JetBrains.Util
{
  public static class StringUtil
  {
    public static bool IsNotEmpty(string? text) => !string.IsNullOrEmpty(text);

    public static readonly char[] NEW_LINE_CHARACTERS = { '\r', '\n', '\u0085', '\u2028', '\u2029' };

    public static bool IsNullOrWhitespace(this string? s) => string.IsNullOrWhiteSpace(s);

    public static bool IsNullOrEmpty(this string? s) => string.IsNullOrEmpty(s);

    public static string FormatEx(this string format, params object[] args) => string.Format(format, args);

    /// <summary>Cuts the suffix off the end once, when the string ends with it.</summary>
    public static string TrimFromEnd(this string s, string suffix) =>
      s.EndsWith(suffix, System.StringComparison.Ordinal) ? s.Substring(0, s.Length - suffix.Length) : s;
    public static string Join(System.Collections.Generic.IEnumerable<string> items, string separator) => string.Join(separator, items);
  }
}
