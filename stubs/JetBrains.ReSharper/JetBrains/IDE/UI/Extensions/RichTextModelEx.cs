// Stands in for the IDE's conversion of formatted text into its protocol model.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.RichText;

namespace JetBrains.IDE.UI.Extensions;

public static partial class RichTextModelEx
{
  public static RichTextModel ToModelRichText(this RichText text) => new(new List<RichStringModel> { new(text.Text) });

  /// <summary>
  /// One line of the block per line of the text.
  /// </summary>
  public static RichTextBlockModel ToModelRichTextBlock(this RichText text) =>
    new(text.Text.Split('\n').Select(line => new RichTextModel(new List<RichStringModel> { new(line) })).ToList());

  public static BeRichText GetBeRichText(this RichTextModel text, IconModel icon = null) => new(text, icon);
}
