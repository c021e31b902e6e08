/*
 * Loads a profile configuration for a source, lets the user or an IDE configuration change it, and
 * stores the cleaned-up result. Storage is left to subclasses through virtual get, set and update
 * hooks. By default, get returns a fresh minimal configuration and set discards it. Editing passes
 * through one core method: an optional modify step on a clone, the MetroAppUserModelIdHelper hooks
 * when arguments are shown, the editor, cleanup against the original, and finally save and notify.
 * Dependencies are lazy, so they are resolved only on first use.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Windows.HostParameters;
using JetBrains.Profiler.Windows.Info;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents.Profiling
{
  public class ProfileConfigurationManagerBase : IProfileConfigurationManager
  {
    private readonly ILazy<IProfileConfigurationEditor> myProfileConfigurationEditor;
    private readonly ILazy<ICanStartProfiling> myCanStartProfiling;
    private readonly ILazy<MetroAppUserModelIdHelper> myMetroAppUserModelIdHelper;

    protected ProfileConfigurationManagerBase(
      ILazy<MetroAppUserModelIdHelper> metroAppUserModelIdHelper,
      ILazy<IProfileConfigurationEditor> profileConfigurationEditor,
      ILazy<ICanStartProfiling> canStartProfiling
    )
    {
      myMetroAppUserModelIdHelper = metroAppUserModelIdHelper;
      myProfileConfigurationEditor = profileConfigurationEditor;
      myCanStartProfiling = canStartProfiling;
    }

    /// <summary>
    /// Default does nothing and returns an already completed task; subclasses can override it to
    /// show a selector.
    /// </summary>
    public virtual Task ShowProfileConfigurationSelector(ConfigurationSource source)
    {
      return Task.CompletedTask;
    }

    /// <summary>
    /// Passes no modify or cleanup step, so whatever the editor returns is stored as is.
    /// </summary>
    public ProfileConfiguration PrepareProfileConfiguration(ConfigurationSource source,
      ShowArgumentsMode showArgumentsMode, string windowTitle)
    {
      return EditProfileConfigurationCore(source, windowTitle, showArgumentsMode);
    }


    /// <summary>
    /// Unit test configurations show the arguments field. Other configurations hide it and so also
    /// skip the MetroAppUserModelIdHelper hooks. Returns null when the editor returns null.
    /// </summary>
    [CanBeNull]
    public ProfileConfiguration EditProfileConfiguration(ConfigurationSource source,
      IdeProfilingConfiguration ideConfiguration, string windowTitle)
    {
      return EditProfileConfigurationCore(source, windowTitle,
        ideConfiguration.IsUnitTestConfiguration ? ShowArgumentsMode.Show : ShowArgumentsMode.DontShow,
        ideConfiguration.BuildConfiguration,
        ideConfiguration.CleanupConfiguration);
    }

    private ProfileConfiguration EditProfileConfigurationCore(ConfigurationSource source, string windowTitle,
      ShowArgumentsMode validateArguments,
      Func<ProfileConfiguration, ProfileConfiguration> modifyConfigurationFunc = null,
      Func<ProfileConfiguration, ProfileConfiguration, ProfileConfiguration> cleanupConfigurationFunc = null)
    {
      var originalConfig = GetProfileConfiguration(source);
      // The modifier receives a clone, so originalConfig stays unchanged for the cleanup step to
      // compare against; with no modifier, the original itself goes to the editor.
      var modified = modifyConfigurationFunc?.Invoke(originalConfig.Clone()) ?? originalConfig;
      
      if (validateArguments != ShowArgumentsMode.DontShow)
        myMetroAppUserModelIdHelper.Value.BeforeConfigurationEdit(modified);

      var edited = myProfileConfigurationEditor.Value.EditConfiguration(
        modified, windowTitle, myCanStartProfiling.Value.CanStartProvider, validateArguments, source);
      // A null result from the editor stops here, before anything is stored or notified.
      if (edited == null)
        return null;

      if (validateArguments != ShowArgumentsMode.DontShow)
        myMetroAppUserModelIdHelper.Value.AfterConfigurationEdit(edited);

      // The cleaned result is what gets stored and notified, but the caller receives the uncleaned
      // edited configuration.
      var cleanedUp = cleanupConfigurationFunc?.Invoke(edited, originalConfig) ?? edited;

      SetProfileConfiguration(source, cleanedUp);
      ProfileConfigurationUpdatedByUser(source, cleanedUp);
      return edited;
    }

    /// <summary>
    /// Used by the default GetProfileConfiguration, so subclasses that keep no storage always start
    /// from a local-host timeline configuration.
    /// </summary>
    protected static ProfileConfiguration BuildDefaultConfiguration()
    {
      return new ProfileConfiguration
      {
        // set minimal settings
        HostParameters = new LocalHostParameters(),
        Info = new TimelineInfo()
      };
    }

    /// <summary>
    /// Default stores nothing, so with the base hooks every later get returns a new default
    /// configuration.
    /// </summary>
    protected virtual void SetProfileConfiguration(ConfigurationSource source, ProfileConfiguration clearedConfiguration)
    {}

    protected virtual ProfileConfiguration GetProfileConfiguration(ConfigurationSource source)
    {
      return BuildDefaultConfiguration();
    }

    protected virtual void ProfileConfigurationUpdatedByUser(ConfigurationSource source,
      ProfileConfiguration clearedConfiguration)
    {
    }

    /// <summary>
    /// Builds a configuration without showing the editor. It starts from currentConfig, or from a
    /// clone of the stored one when that is null, then applies the IDE build step. It stores the
    /// cleaned-up version but returns the uncleaned one.
    /// </summary>
    public ProfileConfiguration BuildProfileConfiguration(ConfigurationSource source,
      [CanBeNull] ProfileConfiguration currentConfig, IdeProfilingConfiguration existingConfig)
    {
      var targetConfig = GetProfileConfiguration(source);
      currentConfig ??= targetConfig.Clone();
      currentConfig = existingConfig.BuildConfiguration(currentConfig);
      
      // Only unit test configurations get the after-edit hook here, matching the editor path,
      // where only they show arguments.
      if (existingConfig.IsUnitTestConfiguration)
        myMetroAppUserModelIdHelper.Value.AfterConfigurationEdit(currentConfig);

      var cleared = existingConfig.CleanupConfiguration(currentConfig, targetConfig);
      SetProfileConfiguration(source, cleared);
      return currentConfig;
    }
  }
}
