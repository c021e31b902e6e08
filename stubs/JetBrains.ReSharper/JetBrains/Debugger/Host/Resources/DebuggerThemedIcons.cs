// Stands in for the IDE debugger's icon set.
using JetBrains.UI.Icons;

namespace JetBrains.Debugger.Host.Resources;

public static class DebuggerThemedIcons
{
  public sealed class EncError { public static readonly IconId Id = new(nameof(EncError)); }
}
