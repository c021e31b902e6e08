// The dialog that edits coverage configurations.
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.ViewModels.Interface.Dialogs;

namespace JetBrains.dotCover.ViewModels.ProfilerConfigurator
{
  /// <summary>
  /// Holds the single configuration the dialog edits.
  /// </summary>
  public class ConfigurationWizardDialogViewModel : IDialogViewModel
  {
    /// <summary>
    /// Set once, in the constructor, and never replaced.
    /// </summary>
    private readonly CoverageConfiguration myConfiguration;

    /// <summary>
    /// The constructor is private, so CreateLimitedToSingleConfiguration is the only way to build
    /// this view model.
    /// </summary>
    private ConfigurationWizardDialogViewModel(CoverageConfiguration configuration) => myConfiguration = configuration;

    /// <summary>
    /// Edits the given configuration only.
    /// </summary>
    public static ConfigurationWizardDialogViewModel CreateLimitedToSingleConfiguration(CoverageConfiguration configuration, IDotCoverDialogService dialogService) =>
      new ConfigurationWizardDialogViewModel(configuration);

    /// <summary>
    /// Returns the stored configuration as it is, without building a new one.
    /// </summary>
    public CoverageConfiguration GetConfiguration() => myConfiguration;
  }
}
