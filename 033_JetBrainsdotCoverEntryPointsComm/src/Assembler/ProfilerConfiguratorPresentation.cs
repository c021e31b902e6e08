/*
 * Opens dotCover dialogs that create or edit a coverage configuration and hands the result back
 * through an out parameter. Both methods build a view model and show it through the shared dialog
 * service. They read the configuration only when the dialog ends with a positive result, and
 * otherwise return false.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.Core.Util;
using JetBrains.dotCover.Model.Interface.Settings;
using JetBrains.dotCover.ViewModels.Interface;
using JetBrains.dotCover.ViewModels.Interface.Dialogs;
using JetBrains.dotCover.ViewModels.ProfilerConfigurator;

namespace JetBrains.dotCover.EntryPoints.Common.Assembler
{
    [ShellComponent(InstantiationEx.LegacyDefault)]
    public class ProfilerConfiguratorPresentation : IProfilerConfiguratorPresentation
    {
        private readonly IHistorySettings myHistorySettings;
        private readonly IDotCoverDialogService myDialogService;

        public ProfilerConfiguratorPresentation([NotNull] IHistorySettings historySettings, [NotNull] IDotCoverDialogService dialogService)
        {
            // Both dependencies are asserted non-null at construction, so the edit methods use
            // them without further checks.
            myHistorySettings = historySettings.AssertNotNull(nameof(historySettings));
            myDialogService = dialogService.AssertNotNull(nameof(dialogService));
        }

        public bool EditNewConfiguration(out CoverageConfiguration resultingConfiguration)
        {
            var viewModel = new ProfilerConfiguratorDialogViewModel(myHistorySettings, myDialogService);
            // The configuration is read back only on a positive result, and any other result
            // leaves the view model unused.
            if (myDialogService.ShowDialog(viewModel) == DotCoverDialogResult.Positive)
            {
                resultingConfiguration = viewModel.GetConfiguration();
                return true;
            }

            // A cancelled new configuration yields null, so callers must check the return value
            // before using the out value.
            resultingConfiguration = null;
            return false;
        }

        public bool EditExistingConfiguration(CoverageConfiguration sourceConfiguration, out CoverageConfiguration resultingConfiguration)
        {
            var viewModel = ConfigurationWizardDialogViewModel.CreateLimitedToSingleConfiguration(sourceConfiguration, myDialogService);
            if (myDialogService.ShowDialog(viewModel) == DotCoverDialogResult.Positive)
            {
                resultingConfiguration = viewModel.GetConfiguration();
                return true;
            }

            // A cancelled edit hands back the source configuration unchanged rather than null,
            // unlike the new-configuration path.
            resultingConfiguration = sourceConfiguration;
            return false;
        }
    }
}
