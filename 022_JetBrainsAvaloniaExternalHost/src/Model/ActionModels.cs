/*
 * Records for IDE actions and their icons. Context values are typed id/value pairs, and action
 * definitions form a tree through group children.
 */
using System.Collections.Generic;

namespace JetBrains.Rider.Model
{
  public sealed record IntContextVal(string Id, int Value);
  public sealed record StringContextVal(string Id, string Value);
  public sealed record BooleanContextVal(string Id, bool Value);

  /// <summary>
  /// Abstract root, so a group's Children can hold groups and single actions together.
  /// </summary>
  public abstract record BaseActionDef;
  public sealed record GroupRiderActionDef(string Name, BaseActionDef[] Children) : BaseActionDef;
  public sealed record SingleRiderActionDef(string Name, string ActionId, string Description, IconModel Icon) : BaseActionDef;

  public sealed record ContextMenuValue(string Id, BaseActionDef ActionDef);

  /// <summary>An IDE action to run, with the data-context values it needs.</summary>
  public sealed record ActionMessage(string ActionId, IntContextVal[] IntValues, StringContextVal[] StringValues,
    BooleanContextVal[] BooleanValues, ContextMenuValue ContextMenu);

  public sealed record ImageIconModelId(long Identity, string Name, string Theme, string Scale);
  public sealed record IconSource(string Name, string SvgData)
  {
    /// <summary>
    /// Decodes the SVG bytes as UTF-8 into the string form.
    /// </summary>
    public IconSource(string name, byte[] svgData) : this(name, System.Text.Encoding.UTF8.GetString(svgData)) { }
  }
  public sealed record ImageIconSources(long Identity, string Name, List<IconSource> Sources, int DefaultIndex);
  public sealed record ImageIconModel(ImageIconModelId Id, int Width, int Height, ImageIconSources Sources) : IconModel
  {
    /// <summary>
    /// Declares Id with the ImageIconModelId type and initializes it from the positional parameter.
    /// The new modifier hides an inherited Id.
    /// </summary>
    public new ImageIconModelId Id { get; } = Id;
  }
}
