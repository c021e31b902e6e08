// Stands in for the host platform's naming rules of themed icon packs.
namespace JetBrains.Application.Icons;

public static class ThemedIconConventions
{
  /// <summary>The pack's identifier is its class name without the ThemedIcons suffix.</summary>
  public static string MakeIconPackIdentifier(string iconPackClassName) =>
    iconPackClassName.EndsWith("ThemedIcons") ? iconPackClassName[..^"ThemedIcons".Length] : iconPackClassName;
}
