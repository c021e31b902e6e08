// The dialog that makes a new coverage configuration.
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.Model.Interface.Settings;
using JetBrains.dotCover.ViewModels.Interface.Dialogs;

namespace JetBrains.dotCover.ViewModels.ProfilerConfigurator
{
  /// <summary>
  /// Starts from a new configuration for each view model instance.
  /// </summary>
  public class ProfilerConfiguratorDialogViewModel : IDialogViewModel
  {
    /// <summary>
    /// Created with the instance, so every dialog begins from a default CoverageConfiguration.
    /// </summary>
    private readonly CoverageConfiguration myConfiguration = new CoverageConfiguration();

    public ProfilerConfiguratorDialogViewModel(IHistorySettings historySettings, IDotCoverDialogService dialogService)
    {
    }

    /// <summary>
    /// Returns the field set at construction.
    /// </summary>
    public CoverageConfiguration GetConfiguration() => myConfiguration;
  }
}
