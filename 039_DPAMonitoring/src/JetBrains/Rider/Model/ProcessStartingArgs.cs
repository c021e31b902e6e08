namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The frontend's request before it starts a process: the build configuration, whether it is debugged, the
  /// executable, its environment and its pid once known.
  /// </summary>
  public sealed record ProcessStartingArgs(RdConfigurationAndPlatform? BuildConfigurationId, bool Debug, string ExePath,
    ProcessStartingEnv Env, int? Pid);
}
