// Stands in for the host platform's shared icons.
using JetBrains.UI.Icons;

namespace JetBrains.Application.UI.Options;

public static class ExternalThemedIcons
{
  public sealed class Diagnostics { public static readonly IconId Id = new(nameof(Diagnostics)); }
}
