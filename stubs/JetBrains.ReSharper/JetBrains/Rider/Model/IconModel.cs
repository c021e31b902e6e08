// Stands in for the IDE's protocol model of an icon.

namespace JetBrains.Rider.Model;

public record IconModel
{
  public IconModel(string id) => Id = id;

  /// <summary>For the kinds of icon model that carry their own data instead of a name.</summary>
  protected IconModel()
  {
  }

  public string Id { get; }
}
