// The zone of the IDE-neutral coverage entry points: components under this namespace load when it is on.
namespace JetBrains.dotCover.EntryPoints.Common
{
  public interface IDotCoverEntryPointsCommonZone
  {
  }
}
