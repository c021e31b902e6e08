// Stands in for the IDE backend's zone of its features.

namespace JetBrains.Rider.Backend.Env;

public interface IRiderFeatureZone
{
}
