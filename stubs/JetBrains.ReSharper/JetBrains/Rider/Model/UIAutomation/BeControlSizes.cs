// Stands in for the IDE's UI model's factory of fixed control sizes.
namespace JetBrains.Rider.Model.UIAutomation;

public static class BeControlSizes
{
  public static BeControlSize GetSize(BeControlSizeType width, BeControlSizeType height) => new(width, height);
}
