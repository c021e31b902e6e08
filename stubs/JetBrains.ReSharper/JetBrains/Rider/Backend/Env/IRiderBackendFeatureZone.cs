// Stands in for the IDE's zone of the backend's own features.
namespace JetBrains.Rider.Backend.Env;

public interface IRiderBackendFeatureZone
{
}
