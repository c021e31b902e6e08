namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The frontend's request to attach to a running process: the build configuration, whether it is debugged, its pid
  /// and executable, whether only monitoring is asked for and whether it is native.
  /// </summary>
  public sealed record ProcessAttachArgs(RdConfigurationAndPlatform? BuildConfigurationId, bool Debug, int Pid, string? ExePath,
    bool Monitoring, bool Native);
}
