// Stands in for the IDE backend's zone of the IDE product's environment.

namespace JetBrains.Rider.Backend.Product;

public interface IRiderProductEnvironmentZone
{
}
