// Stands in for the host platform's zone requirement: a zone marker implementing it needs zone TZone.

namespace JetBrains.Application.BuildScript.Application.Zones;

public interface IRequire<TZone>
{
}
