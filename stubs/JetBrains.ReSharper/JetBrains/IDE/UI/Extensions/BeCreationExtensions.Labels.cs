// Stands in for the IDE's factory of simple UI model controls: labels with icons and formatted texts.
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions;

public static partial class BeCreationExtensions
{
  public static BeLabel GetBeLabel(string text, IconModel icon) => new(text);

  public static BeRichText GetBeRichText(RichTextModel text) => new(text, null!);
}
