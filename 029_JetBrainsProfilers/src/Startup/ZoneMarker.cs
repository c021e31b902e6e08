/*
 * Declares that this namespace requires IDotMemoryRiderEnvironmentZone.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Profilers.BuildScript;

namespace JetBrains.Profilers.Startup;

[ZoneMarker]
public class ZoneMarker : IRequire<IDotMemoryRiderEnvironmentZone>
{
}
