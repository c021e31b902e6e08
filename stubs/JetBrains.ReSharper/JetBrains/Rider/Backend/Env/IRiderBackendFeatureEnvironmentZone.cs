// Stands in for the IDE backend's zone of its feature environment.

namespace JetBrains.Rider.Backend.Env;

public interface IRiderBackendFeatureEnvironmentZone
{
}
