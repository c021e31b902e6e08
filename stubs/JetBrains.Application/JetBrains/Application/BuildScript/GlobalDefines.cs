// Stands in for the host build script's global product defines: the version the product is built as.
namespace JetBrains.Application.BuildScript;

public static class GlobalDefines
{
  public static readonly string SemanticVersion = typeof(GlobalDefines).Assembly.GetName().Version!.ToString(3);

  public static readonly System.Version ProductVersion = typeof(GlobalDefines).Assembly.GetName().Version!;

  public static readonly string FullMarketingVersionString = SemanticVersion;
}
