// Stands in for the profiler libraries' icons.
using JetBrains.UI.Icons;

namespace JetBrains.DotTrace.DataStructures.resources.DotTraceCore.ThemedIcons;

/// <summary>
/// Each nested class holds one static IconId made from that class's own name; for example,
/// DotTrace16.Id is created with the string "DotTrace16".
/// </summary>
public static class DotTraceCoreThemedIcons
{
  public sealed class DotTrace16 { public static readonly IconId Id = new(nameof(DotTrace16)); }
  public sealed class BackTraces { public static readonly IconId Id = new(nameof(BackTraces)); }
  public sealed class Checked { public static readonly IconId Id = new(nameof(Checked)); }
  public sealed class ClearFilters { public static readonly IconId Id = new(nameof(ClearFilters)); }
  public sealed class FlameGraph { public static readonly IconId Id = new(nameof(FlameGraph)); }
  public sealed class Methods { public static readonly IconId Id = new(nameof(Methods)); }
  public sealed class TimelineCallStacks { public static readonly IconId Id = new(nameof(TimelineCallStacks)); }
  public sealed class UtrProfile { public static readonly IconId Id = new(nameof(UtrProfile)); }
  public sealed class UtrProfileAll { public static readonly IconId Id = new(nameof(UtrProfileAll)); }
}
