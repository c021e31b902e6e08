// Stand-in for the platform's string extensions.
namespace JetBrains.Util
{
  public static class StringUtil
  {
    public static bool IsNullOrWhitespace(this string? s) => string.IsNullOrWhiteSpace(s);

    public static bool IsNullOrEmpty(string? s) => string.IsNullOrEmpty(s);

    public static string FormatEx(this string format, params object[] args) => string.Format(format, args);
  }
}
