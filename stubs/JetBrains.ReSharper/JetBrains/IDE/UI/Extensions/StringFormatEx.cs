// Stands in for the IDE's formatting of UI texts with arguments.

namespace JetBrains.IDE.UI.Extensions;

public static class StringFormatEx
{
  public static string FormatEx(this string format, params object[] args) => string.Format(format, args);
}
