// The zone of the coverage plug-in in this IDE: turned on by the plug-in's zone activator, it turns on the IDE-neutral entry points.
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.dotCover.EntryPoints.Common;
using JetBrains.dotCover.EntryPoints.Legacy;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend
{
  public interface IDotCoverRiderPluginZone : IRequire<IDotCoverEntryPointsCommonZone>, IRequire<IDotCoverUnitTestingZone>
  {
  }
}
