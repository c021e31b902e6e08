using JetBrains.Application.Settings;

namespace JetBrains.DotMemory.Ide.Rider.Options
{
  /// <summary>The options of how the IDE starts the profiler UI process, kept in the host's settings file.</summary>
  [SettingsKey(null, null, "dotMemory in the IDE")]
  public class DotMemoryRiderSettings
  {
    /// <summary>Extra arguments for the profiler UI process, separated by spaces.</summary>
    [SettingsEntry("", null, "Command line arguments of the profiler process")]
    public string CommandLineArguments;

    [SettingsEntry(false, null, "Let the profiler process render with the GPU")]
    public bool UseGpuRenderer;
  }
}
