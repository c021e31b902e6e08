// Stands in for the IDE's registration of an editor highlighter style by id: layer, effect, colours and gutter mark.
using System;

namespace JetBrains.TextControl.DocumentMarkup;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class RegisterHighlighterAttribute : Attribute
{
  public RegisterHighlighterAttribute(string id) => Id = id;

  public string Id { get; }

  public int Layer { get; set; }

  public EffectType EffectType { get; set; }

  public string? ForegroundColor { get; set; }

  public string? DarkForegroundColor { get; set; }

  public string? BackgroundColor { get; set; }

  public string? DarkBackgroundColor { get; set; }

  public Type? RiderPresentableNameResourceType { get; set; }

  public string? RiderPresentableNameResourceName { get; set; }

  public Type? GutterMarkType { get; set; }

  public string? GroupId { get; set; }

  public bool NotRecyclable { get; set; }

  /// <summary>Changes of the highlighter go on to the frontend.</summary>
  public bool TransmitUpdates { get; set; }
}
