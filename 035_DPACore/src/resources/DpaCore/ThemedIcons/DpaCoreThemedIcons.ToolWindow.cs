/*
 * Adds the tool window's icons to the partial DpaCoreThemedIcons class, using the same pattern as
 * the other partial files. Each nested class derives from the compiled-icon base class and exposes
 * a static Id made by passing its own type to CompiledIconCsId.
 */
namespace DPA.Core.resources.DpaCore.ThemedIcons
{
  /// <summary>
  /// The issues tool windows' toolbar icons: reanalyze, highlight, and the details view's scroll buttons.
  /// </summary>
  public sealed partial class DpaCoreThemedIcons
  {
    /// <summary>
    /// The tool window's own icon, built in the same pattern as the toolbar icons below.
    /// </summary>
    public sealed class ToolWindowIcon : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(ToolWindowIcon));
    }

    public sealed class Refresh : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(Refresh));
    }

    /// <summary>
    /// ScrollUp, ScrollMiddle and ScrollDown are three separate icons for the details view's scroll
    /// buttons, each with an Id made from its own type.
    /// </summary>
    public sealed class ScrollUp : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(ScrollUp));
    }

    public sealed class ScrollMiddle : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(ScrollMiddle));
    }

    public sealed class ScrollDown : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(ScrollDown));
    }
  }
}
