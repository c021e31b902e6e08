/*
 * Shortens strings for log lines by cutting at the first line break or at maxLength and appending
 * a marker where the cut was made.
 */
using JetBrains.Util;

namespace Mono.Debugging.Utils
{
  public static class StringUtils
  {
    public static string LogFriendlyQuoted(this string str, int maxLength = 120, string truncationSuffix = "…")
      => "“" + str.LogFriendly(maxLength, truncationSuffix) + "”";
    
    public static string LogFriendly(this string str, int maxLength = 120, string truncationSuffix = "…")
    {
      for (var i = 0; i < str.Length; i++)
      {
        // Example: a string with a line break after two characters yields those two plus the
        // suffix. A string of exactly maxLength characters comes back whole, with no suffix.
        if (i == maxLength || StringUtil.NEW_LINE_CHARACTERS.Contains(str[i]))
          return str.Substring(0, i) + truncationSuffix;
      }

      return str;
    }
  }
}
