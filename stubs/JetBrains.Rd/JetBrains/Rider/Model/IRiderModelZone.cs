// Stands in for the IDE's zone of its protocol models.
namespace JetBrains.Rider.Model
{
  public interface IRiderModelZone
  {
  }
}
