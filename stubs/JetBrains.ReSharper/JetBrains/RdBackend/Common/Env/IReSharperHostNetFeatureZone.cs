// Stands in for the IDE backend's zone of its .NET features.

namespace JetBrains.RdBackend.Common.Env;

public interface IReSharperHostNetFeatureZone
{
}
