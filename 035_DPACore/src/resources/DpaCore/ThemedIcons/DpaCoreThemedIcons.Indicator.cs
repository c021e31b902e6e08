/*
 * Adds indicator icons to the partial DpaCoreThemedIcons class. Each nested class derives from the
 * compiled-icon base class and exposes a static Id built by passing its own type to
 * CompiledIconCsId, so callers refer to an icon through that Id field. The icon's identity is tied
 * to its nested type. The other partial files add more icons in the same pattern.
 */
namespace DPA.Core.resources.DpaCore.ThemedIcons
{
  /// <summary>
  /// The status indicator's icons: finished with or without issues, off, warning, and the frames of the progress animation.
  /// </summary>
  public sealed partial class DpaCoreThemedIcons
  {
    public sealed class DpaSuccess : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      /// <summary>
      /// The typeof argument names the enclosing class itself; every icon block below repeats this
      /// pattern with its own type.
      /// </summary>
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaSuccess));
    }

    /// <summary>
    /// Same pattern as DpaSuccess; this Id is made from the DpaFails type.
    /// </summary>
    public sealed class DpaFails : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaFails));
    }

    public sealed class DpaOff : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaOff));
    }

    /// <summary>
    /// Same pattern; this Id is made from the DpaWarning type.
    /// </summary>
    public sealed class DpaWarning : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaWarning));
    }

    /// <summary>
    /// DpaProgress1 through DpaProgress6 are six separate icons numbered in sequence, each with an
    /// Id made from its own type.
    /// </summary>
    public sealed class DpaProgress1 : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaProgress1));
    }

    public sealed class DpaProgress2 : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaProgress2));
    }

    public sealed class DpaProgress3 : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaProgress3));
    }

    public sealed class DpaProgress4 : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaProgress4));
    }

    public sealed class DpaProgress5 : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaProgress5));
    }

    /// <summary>
    /// The last of the six numbered progress icons, following the same pattern.
    /// </summary>
    public sealed class DpaProgress6 : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaProgress6));
    }
  }
}
