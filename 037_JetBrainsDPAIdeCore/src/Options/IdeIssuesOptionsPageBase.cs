using DPA.Core.Model;
using DPA.Core.Settings;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.Calculated.Interface;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.DataFlow;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.Options
{
  /// <summary>
  /// The base of the analysis' options pages for a group of issue types: where the settings go, and one switch per issue type
  /// that turns its inspection on or off.
  /// </summary>
  public abstract class IdeIssuesOptionsPageBase : BeSimpleOptionsPage
  {
    protected IdeIssuesOptionsPageBase(Lifetime lifetime, OptionsPageContext optionsPageContext,
      OptionsSettingsSmartContext optionsSettingsSmartContext, IShellLocks locks, bool wrapInScrollablePanel)
      : base(lifetime, optionsPageContext, optionsSettingsSmartContext)
    {
    }

    protected void AddSolutionLayerIsDefaultNotification(Lifetime lifetime, IIconHost iconHost, HelpSystem helpSystem, bool showHelpLink) =>
      AddSolutionLayerIsDefaultNotification(this, lifetime, iconHost, helpSystem, showHelpLink);

    /// <summary>
    /// One check box per issue type under the header, bound to the type's entry of the enabled inspections; a type with no
    /// entry is on.
    /// </summary>
    protected void AddEnableInspections(string header, IssueType[] issueTypes, Lifetime lifetime, ICalculatedSettingsSchema calculatedSettingsSchema)
    {
      AddHeader(header);
      var settings = OptionsSettingsSmartContext;
      var enabled = settings.GetKey<DpaSettings>(SettingsOptimization.OptimizeDefault).EnableInspections;
      using (Indent())
        foreach (var issueType in issueTypes)
        {
          var property = new Property<bool>(issueType.ToString(), enabled.Get(issueType, true));
          property.Change.Advise_HasNew(lifetime, args => settings.SetIndexedValue(DpaSettings.EnableInspectionsExpr, issueType, args.New));
          AddControl(property.GetBeCheckBox(lifetime, issueType.PresentName()));
        }
    }
  }
}
