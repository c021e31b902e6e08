// Stands in for the IDE's protocol model of an icon that the frontend holds, named by its path there.

namespace JetBrains.Rider.Model;

public record FrontendIconModel : IconModel
{
  public FrontendIconModel(string id) : base(id)
  {
  }
}
