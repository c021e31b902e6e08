// Stand-in for the platform's string extensions.
namespace JetBrains.Util
{
  public static class StringUtil
  {
    public static bool IsNullOrWhitespace(this string? s) => string.IsNullOrWhiteSpace(s);

    public static bool IsNullOrEmpty(this string? s) => string.IsNullOrEmpty(s);

    public static string Join(System.Collections.Generic.IEnumerable<string> items, string separator) => string.Join(separator, items);
  }
}
