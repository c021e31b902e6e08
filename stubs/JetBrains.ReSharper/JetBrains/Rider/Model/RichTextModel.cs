// Stands in for the IDE's protocol model of formatted text.
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model;

public sealed class RichTextModel
{
  public RichTextModel(System.Collections.Generic.List<RichStringModel> parts) => Parts = parts;

  public System.Collections.Generic.List<RichStringModel> Parts { get; }
}
