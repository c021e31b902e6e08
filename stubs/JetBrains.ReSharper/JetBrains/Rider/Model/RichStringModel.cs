// Stands in for the IDE's protocol model of one piece of formatted text.

namespace JetBrains.Rider.Model;

public sealed class RichStringModel
{
  public RichStringModel(string text) => Text = text;

  public string Text { get; }
}
