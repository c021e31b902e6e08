// Stands in for the IDE's conversion of plain text into its protocol model.
using System.Collections.Generic;
using JetBrains.Rider.Model;

namespace JetBrains.IDE.UI.Extensions;

public static partial class RichTextModelEx
{
  public static RichTextModel ToModelRichText(this string text) => new(new List<RichStringModel> { new(text) });
}
