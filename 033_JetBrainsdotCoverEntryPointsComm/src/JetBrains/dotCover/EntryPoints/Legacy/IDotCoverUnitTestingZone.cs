// The zone of coverage in unit testing: the Cover host, its actions and continuous testing.
namespace JetBrains.dotCover.EntryPoints.Legacy
{
  public interface IDotCoverUnitTestingZone
  {
  }
}
