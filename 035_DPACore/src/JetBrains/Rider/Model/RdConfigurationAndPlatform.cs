// The IDE model's solution configuration and platform.

namespace JetBrains.Rider.Model
{
  public sealed record RdConfigurationAndPlatform(string Configuration, string Platform);
}
