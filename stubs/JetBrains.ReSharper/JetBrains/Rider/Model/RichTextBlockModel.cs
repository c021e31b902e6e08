// Stands in for the IDE's protocol model of formatted text in lines.
using System.Collections.Generic;

namespace JetBrains.Rider.Model;

public sealed class RichTextBlockModel
{
  public RichTextBlockModel(List<RichTextModel> lines) => Lines = lines;

  public List<RichTextModel> Lines { get; }
}
