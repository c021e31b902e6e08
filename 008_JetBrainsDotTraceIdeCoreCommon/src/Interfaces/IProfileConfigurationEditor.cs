using JetBrains.Common.Util.DataPipes;
using JetBrains.Profiler.Configuration;

namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  /// <summary>
  /// This controls whether the editor shows the arguments, and DontShowDontValidate also skips
  /// their validation.
  /// </summary>
  public enum ShowArgumentsMode
  {
    Show,
    DontShow,
    DontShowDontValidate,
  }

  /// <summary>
  /// Callers must handle a null result, which means the user cancelled and nothing should be
  /// launched.
  /// </summary>
  public interface IProfileConfigurationEditor
  {
    /// <summary>
    /// Dialog to edit profiling configurations
    /// </summary>
    /// <param name="inputConfiguration">Children of this configuration will show in List of available profiles. If Null - empty list will show.</param>
    /// <param name="windowTitle">Dialog window title</param>
    /// <param name="canLaunch">Set to <c>false</c> to disable Profile&amp;Launch button</param>
    /// <returns>Edited config. Null - if user click Cancel</returns>
    ProfileConfiguration EditConfiguration(ProfileConfiguration inputConfiguration, string windowTitle, IDataProvider<bool> canLaunch, ShowArgumentsMode showArgumentsMode, ConfigurationSource source);
  }
}
