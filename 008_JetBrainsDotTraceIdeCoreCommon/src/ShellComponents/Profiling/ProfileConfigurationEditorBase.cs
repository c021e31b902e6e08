/*
 * Supplies a default configuration editor that shows no UI. It ignores the title, launch
 * availability, argument mode and source, and returns a clone of the input.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.Profiler.Configuration;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents.Profiling
{
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class ProfileConfigurationEditorBase : IProfileConfigurationEditor
  {
    // ReSharper disable UnusedParameter.Global
    public virtual ProfileConfiguration EditConfiguration(ProfileConfiguration inputConfiguration, string windowTitle, IDataProvider<bool> canLaunch, ShowArgumentsMode showArgumentsMode, ConfigurationSource source)
    {
      // inputConfiguration must be non-null, since Clone is called on it directly.
      return inputConfiguration.Clone();
    }
  }
}
