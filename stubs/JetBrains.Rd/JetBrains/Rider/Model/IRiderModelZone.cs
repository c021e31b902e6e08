// Stands in for the IDE's zone of the protocol models shared with its frontend.
namespace JetBrains.Rider.Model;

public interface IRiderModelZone
{
}
