/*
 * Activates the DPA backend environment zone and the Rider model zone, and marks this namespace as
 * requiring the backend environment zone.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Environment;
using JetBrains.DPA.Protocol.Backend;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Protocol.Backend.Startup;

[ZoneActivator]
public class Activator : IActivate<IDpaBackendEnvironmentZone>, IActivate<IRiderModelZone>
{
}

[ZoneMarker]
public class ZoneMarker : IRequire<IDpaBackendEnvironmentZone>
{

}
