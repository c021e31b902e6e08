// Stands in for the host platform's mark of a string that is not localized yet.

namespace JetBrains.Application.I18n;

public static class NotLocalizedStringEx
{
  public static string TODO(this string text) => text;
}
