namespace JetBrains.Rider.Model
{
  /// <summary>
  /// A solution build configuration and platform as the IDE frontend names them, e.g. "Debug" and "x64".
  /// </summary>
  public sealed record RdConfigurationAndPlatform(string Configuration, string Platform);
}
