// Stands in for the IDE's protocol model of an icon.

namespace JetBrains.Rider.Model;

public sealed class IconModel
{
  public IconModel(string id) => Id = id;

  public string Id { get; }
}
