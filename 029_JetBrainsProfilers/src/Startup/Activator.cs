/*
 * Activates IDotMemoryRiderZone; the class has no members of its own.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Environment;
using JetBrains.Profilers.Components;

namespace JetBrains.Profilers.Startup;

[ZoneActivator]
public class Activator : IActivate<IDotMemoryRiderZone>
{
}
