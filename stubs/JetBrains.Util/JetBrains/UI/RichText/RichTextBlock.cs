// Stands in for the platform's block of formatted text lines.
using System.Collections.Generic;

namespace JetBrains.UI.RichText;

public sealed class RichTextBlock
{
  public List<RichText> Lines { get; } = new();

  public void Add(RichText line) => Lines.Add(line);

  public override string ToString() => string.Join("; ", Lines);
}
