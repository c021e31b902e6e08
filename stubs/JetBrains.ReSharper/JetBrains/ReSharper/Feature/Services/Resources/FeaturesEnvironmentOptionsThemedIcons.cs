// Stands in for the IDE's icons of its options pages.
using JetBrains.UI.Icons;

namespace JetBrains.ReSharper.Feature.Services.Resources;

public static class FeaturesEnvironmentOptionsThemedIcons
{
  public sealed class CodeInspections { public static readonly IconId Id = new(nameof(CodeInspections)); }
}
