// Stands in for the IDE's protocol model of a continuous testing mode offered in the unit test tool window.

namespace JetBrains.Rider.Model;

public sealed class RdContinuousTestingModeDescriptor
{
  public RdContinuousTestingModeDescriptor(string id, string presentableName, IconModel? icon)
  {
    Id = id;
    PresentableName = presentableName;
    Icon = icon;
  }

  public string Id { get; }

  public string PresentableName { get; }

  public IconModel? Icon { get; }
}
