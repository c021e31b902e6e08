using System;
using System.ComponentModel;
using System.Diagnostics;
using JetBrains.Application.I18n;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Rider.Roslyn.Host.Resources
{
  [DebuggerNonUserCode]
  public static class Strings 
  {
    private static readonly ILogger ourLog = Logger.GetLogger(typeof(Strings));

    static Strings() {
      CultureContextComponent.Instance.Change.Advise(Lifetimes.Lifetime.Eternal, args => {
        var instance = args.HasNew ? args.New : null;
        if (instance != null)
          ourResourceManager = new Lazy<JetResourceManager>(() => instance.CreateResourceManager("JetBrains.Rider.Roslyn.Host.Resources.Strings", typeof (Strings).Assembly));
        else
          ourResourceManager = null;
        });
    }

    private static Lazy<JetResourceManager> ourResourceManager = null;
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static JetResourceManager ResourceManager => ourResourceManager?.Value ?? ErrorJetResourceManager.Instance;
    public static string Choice(String format, params Object[] args) => ResourceManager.ChoiceFormatter is { } formatter ? string.Format((IFormatProvider)formatter, format, args) : "???";
    
    public static string RoslynAnalyzersOptionPageTitle => ResourceManager.GetString("RoslynAnalyzersOptionPageTitle");
    public static string RoslynSettingsPage_GeneralSettings => ResourceManager.GetString("RoslynSettingsPage_GeneralSettings");
    public static string RoslynSettingsPage_NoSolutionWarning => ResourceManager.GetString("RoslynSettingsPage_NoSolutionWarning");
    public static string RoslynSettingsPage_SelectAnalyzerToViewItsDescription => ResourceManager.GetString("RoslynSettingsPage_SelectAnalyzerToViewItsDescription");
    public static string RoslynSettingsPage_NoDescriptionProvided => ResourceManager.GetString("RoslynSettingsPage_NoDescriptionProvided");
    public static string RoslynSettingsPage_SelectedRefactoringDesc => ResourceManager.GetString("RoslynSettingsPage_SelectedRefactoringDesc");
    public static string RoslynSettingsPage_PerProjectInfoText => ResourceManager.GetString("RoslynSettingsPage_PerProjectInfoText");
    public static string RoslynSettingsPage_PerProjectInfoText2 => ResourceManager.GetString("RoslynSettingsPage_PerProjectInfoText2");
    public static string RoslynSettingsPage_InspectionSettingsPage => ResourceManager.GetString("RoslynSettingsPage_InspectionSettingsPage");
    public static string RoslynSettingsPage_AnalyzerSeverity => ResourceManager.GetString("RoslynSettingsPage_AnalyzerSeverity");
    public static string RoslynSettingsPage_AnalyzerSeverityDesc => ResourceManager.GetString("RoslynSettingsPage_AnalyzerSeverityDesc");
    public static string RoslynSettingsPage_SelectedAnalyzerDesc => ResourceManager.GetString("RoslynSettingsPage_SelectedAnalyzerDesc");
    public static string RoslynFrontendHost_RoslynAnalyzersArePresentInSolution => ResourceManager.GetString("RoslynFrontendHost_RoslynAnalyzersArePresentInSolution");
    public static string RoslynFrontendHost_UnknownProject => ResourceManager.GetString("RoslynFrontendHost_UnknownProject");
    public static string RoslynFrontendHost_RoslynWorkerExitedUnexpectedly => ResourceManager.GetString("RoslynFrontendHost_RoslynWorkerExitedUnexpectedly");
    public static string RoslynFrontendHost_HotReloadEnabled => ResourceManager.GetString("RoslynFrontendHost_HotReloadEnabled");
    public static string RoslynFrontendHost_RunningTasks => ResourceManager.GetString("RoslynFrontendHost_RunningTasks");
    public static string RoslynFrontendHost_ThereWereSomeIssues => ResourceManager.GetString("RoslynFrontendHost_ThereWereSomeIssues");
    public static string EnableRoslynAnalyzersAndSourceGenerators_Text => ResourceManager.GetString("EnableRoslynAnalyzersAndSourceGenerators_Text");
    public static string IsRoslynCodeCompletionPreferred_Text => ResourceManager.GetString("IsRoslynCodeCompletionPreferred_Text");
    public static string IncludeRoslynAnalyzersInSolutionWide_Text => ResourceManager.GetString("IncludeRoslynAnalyzersInSolutionWide_Text");
    public static string DebuggerHighlighterGroup => ResourceManager.GetString("DebuggerHighlighterGroup");
    public static string RoslynFrontendHost_RoslynDisabled => ResourceManager.GetString("RoslynFrontendHost_RoslynDisabled");
    public static string RoslynErrorsReporting_Subsystem => ResourceManager.GetString("RoslynErrorsReporting_Subsystem");
    public static string RoslynErrorsReporting_SourceGeneratorError => ResourceManager.GetString("RoslynErrorsReporting_SourceGeneratorError");
    public static string RoslynErrorsReporting_Failure => ResourceManager.GetString("RoslynErrorsReporting_Failure");
    public static string RoslynErrorsReporting_ProviderInstantiationError => ResourceManager.GetString("RoslynErrorsReporting_ProviderInstantiationError");
    public static string RoslynErrorsReporting_AssemblyLoadingError => ResourceManager.GetString("RoslynErrorsReporting_AssemblyLoadingError");
  }
}
