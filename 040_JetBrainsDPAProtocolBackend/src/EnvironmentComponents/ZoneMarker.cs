/*
 * Makes the components in this namespace require IDpaBackendEnvironmentZone.
 */
using JetBrains.Application.BuildScript.Application.Zones;

namespace JetBrains.DPA.Protocol.Backend.EnvironmentComponents
{
    [ZoneMarker]
    public class ZoneMarker : IRequire<IDpaBackendEnvironmentZone> { }
}
