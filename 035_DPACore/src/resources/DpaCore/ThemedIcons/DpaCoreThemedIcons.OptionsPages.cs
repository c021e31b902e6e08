/*
 * Adds the options pages' icons to the partial DpaCoreThemedIcons class. As in the other partial
 * files, each nested class derives from the compiled-icon base class, and its static Id is made
 * from the class's own type, so callers reach each icon through its Id field.
 */
namespace DPA.Core.resources.DpaCore.ThemedIcons
{
  /// <summary>
  /// The icons of the analysis' options pages.
  /// </summary>
  public sealed partial class DpaCoreThemedIcons
  {
    public sealed class MemoryAllocation : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(MemoryAllocation));
    }

    public sealed class Asp : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(Asp));
    }

    /// <summary>
    /// Same pattern; this Id is made from the DpaLogo type.
    /// </summary>
    public sealed class DpaLogo : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaLogo));
    }

    public sealed class Process : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(Process));
    }

    public sealed class Sql : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(Sql));
    }
  }
}
