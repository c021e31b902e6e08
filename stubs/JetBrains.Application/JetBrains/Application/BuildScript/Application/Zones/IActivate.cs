// Stands in for the host platform's zone activation: a zone activator implementing it turns zone TZone on.

namespace JetBrains.Application.BuildScript.Application.Zones;

public interface IActivate<TZone>
{
}
