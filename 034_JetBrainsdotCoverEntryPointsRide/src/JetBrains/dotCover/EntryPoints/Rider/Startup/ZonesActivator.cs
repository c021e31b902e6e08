/*
 * Marks the dotCover Rider plugin zone for activation; the empty body adds no conditions of its
 * own.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Environment;
using JetBrains.dotCover.EntryPoints.Rider.Backend;

namespace JetBrains.dotCover.EntryPoints.Rider.Startup;

[ZoneActivator]
public class ZonesActivator : IActivate<IDotCoverRiderPluginZone>
{
}
