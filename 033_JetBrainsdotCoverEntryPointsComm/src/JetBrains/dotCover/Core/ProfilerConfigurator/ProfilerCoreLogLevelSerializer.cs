// The profiler core log level as stored in the settings: the member's name.
namespace JetBrains.dotCover.Core.ProfilerConfigurator
{
  public static class ProfilerCoreLogLevelSerializer
  {
    public static string Serialize(ProfilerCoreLogLevel level) => level.ToString();
  }
}
