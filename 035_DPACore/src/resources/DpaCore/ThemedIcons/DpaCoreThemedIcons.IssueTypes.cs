/*
 * Adds one icon per issue type to the partial DpaCoreThemedIcons class. Each nested class derives
 * from the compiled-icon base class and exposes a static Id made by passing its own type to
 * CompiledIconCsId, so callers pick an issue type's icon through its Id field. The class name
 * serves as the icon's identity, so renaming a class changes which icon its Id refers to.
 */
namespace DPA.Core.resources.DpaCore.ThemedIcons
{
  /// <summary>
  /// One icon per issue type, shown in the issues tool windows' rows.
  /// </summary>
  public sealed partial class DpaCoreThemedIcons
  {
    public sealed class Closure : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(Closure));
    }

    /// <summary>
    /// Loh and Soh are separate icons, each with an Id made from its own type.
    /// </summary>
    public sealed class Loh : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(Loh));
    }

    public sealed class Soh : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(Soh));
    }

    /// <summary>
    /// The four Sql icons that start here follow the same pattern, one class for each Sql issue
    /// kind.
    /// </summary>
    public sealed class SqlCommandCount : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(SqlCommandCount));
    }

    public sealed class SqlRecordCount : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(SqlRecordCount));
    }

    public sealed class SqlConnectionCount : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(SqlConnectionCount));
    }

    public sealed class SqlCommandDuration : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(SqlCommandDuration));
    }

    /// <summary>
    /// The three Asp duration icons that start here follow the same pattern, one class each for
    /// controller actions, handlers and view components.
    /// </summary>
    public sealed class AspControllerActionDuration : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(AspControllerActionDuration));
    }

    public sealed class AspHandlerDuration : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(AspHandlerDuration));
    }

    public sealed class AspViewComponentDuration : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
    {
      public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(AspViewComponentDuration));
    }
  }
}
