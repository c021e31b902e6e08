using System.Threading.Tasks;
using JetBrains.Profiler.Configuration;

namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  public interface IProfileConfigurationManager
  {
    /// <summary>
    /// This is asynchronous, so callers should await it before relying on the selected
    /// configuration.
    /// </summary>
    Task ShowProfileConfigurationSelector(ConfigurationSource source);

    /// <summary>
    /// Prepare ready to profile configuration
    /// </summary>
    /// <param name="windowTitle">Dialog window title</param>
    /// <returns>Ready to profile configuration or throw exception in case of error.</returns>
    ProfileConfiguration PrepareProfileConfiguration(ConfigurationSource source, ShowArgumentsMode showArgumentsMode, string windowTitle);

    /// <summary>
    /// Allow to edit configuration before profiling
    /// </summary>
    ProfileConfiguration EditProfileConfiguration(ConfigurationSource source, IdeProfilingConfiguration ideConfiguration, string windowTitle);

    /// <summary>
    /// Create ProfilerConfiguration for cloned Run/Test configuration.
    /// </summary>
    /// <param name="clone">Cloned run/test configuration from <see cref="IdeProfilingConfiguration"/>. It's can be edited.</param>
    ProfileConfiguration BuildProfileConfiguration(ConfigurationSource source, ProfileConfiguration clone,
      IdeProfilingConfiguration configuration);
  }
}
