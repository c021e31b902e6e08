// Stand-in for the host metadata reader's choice of which framework assembly version to take.
namespace JetBrains.Metadata.Utils
{
  public enum GacResolvePreferences
  {
    MatchSameOrNewer,
  }
}
