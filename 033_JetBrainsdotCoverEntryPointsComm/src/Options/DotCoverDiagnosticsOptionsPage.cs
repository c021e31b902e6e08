/*
 * Builds the dotCover diagnostics settings page: three checkboxes for intermediate results and
 * backend logging and debug, then a radio group for the profiler core log level, each bound to a
 * DiagnosticsSettingsKey setting. The ZoneMarker limits the page to the internal visibility zone,
 * so it only appears where that zone is active.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Application.UI.Options.OptionsDialog.SimpleOptions.ViewModel;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.EntryPoints.Legacy.Options;
using JetBrains.dotCover.EntryPoints.Properties;
using JetBrains.dotCover.Model.Settings;
using JetBrains.dotCover.Resources;

namespace JetBrains.dotCover.EntryPoints.Common.Options
{
  [DotCoverStandaloneCompatibleOptionsPage(PageId,
    typeof(ExternalThemedIcons.Diagnostics),
    ParentId = DotCoverOptionsPage.PageId,
    Sequence = 5,
    NameResourceName = nameof(Strings.DotCoverOptions_Diagnostics_PageTitle),
    NameResourceType = typeof(Strings))]
  [ZoneMarker(typeof(IInternalVisibilityZone))]
  public class DotCoverDiagnosticsOptionsPage : BeSimpleOptionsPage
  {
    /// <summary>
    /// Private, unlike the continuous-testing page id, so other pages cannot name this page as
    /// their parent.
    /// </summary>
    private const string PageId = "DotCoverDiagnosticsPageId";

    public DotCoverDiagnosticsOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext,
      OptionsSettingsSmartContext optionsSettingsSmartContext) :
      base(lifetime, optionsPageContext, optionsSettingsSmartContext)
    {
      AddBoolOption<DiagnosticsSettingsKey>(DiagnosticsSettingsKey.KeepIntermediateResultsExpression,
        Strings.DotCoverOptions_Diagnostics_KeepIntermediateResults);
      AddBoolOption<DiagnosticsSettingsKey>(DiagnosticsSettingsKey.EnableWorkspaceHostLoggingExpression,
        Strings.DotCoverOptions_Diagnostics_EnableDotCoverBackendLogging);
      AddBoolOption<DiagnosticsSettingsKey>(DiagnosticsSettingsKey.EnableWorkspaceHostDebugExpression,
        Strings.DotCoverOptions_Diagnostics_EnableDotCoverBackendDebug);
      AddSpacer();

      // Stored values come from ProfilerCoreLogLevelSerializer.Serialize, so the radio options
      // match whatever strings the serializer writes for Off, Verbose and Trace; only these three
      // levels can be picked here.
      AddRadioOption<DiagnosticsSettingsKey, string>(
        DiagnosticsSettingsKey.CoreLogPreferencesStringExpression,
        Strings.DotCoverOptions_Diagnostics_CoreLogLevel,
        new[]
        {
          new RadioOptionPoint(ProfilerCoreLogLevelSerializer.Serialize(ProfilerCoreLogLevel.Off),
            Strings.DotCoverOptions_Diagnostics_CoreLogLevel_None),
          new RadioOptionPoint(ProfilerCoreLogLevelSerializer.Serialize(ProfilerCoreLogLevel.Verbose),
            Strings.DotCoverOptions_Diagnostics_CoreLogLevel_Verbose),
          new RadioOptionPoint(ProfilerCoreLogLevelSerializer.Serialize(ProfilerCoreLogLevel.Trace),
            Strings.DotCoverOptions_Diagnostics_CoreLogLevel_Trace)
        });
    }
  }
}
