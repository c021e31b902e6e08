/*
 * Components in this namespace need the Rider product environment zone.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Rider.Backend.Product;

namespace JetBrains.dotCover.EntryPoints.Rider;

[ZoneMarker]
public class ZoneMarker : IRequire<IRiderProductEnvironmentZone>
{
}
