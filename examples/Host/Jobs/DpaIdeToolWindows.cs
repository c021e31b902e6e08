// Plays the IDE frontend's side of 037's issue tool windows: builds the allocation and SQL tool windows in the presentation
// scope, prints their rows and the thresholds tab, selects one and runs the grid's actions on it (copy, exclude by method, mark as fixed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Actions;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Presentation;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using DPA.Core.SolutionComponents;
using JetBrains.Application.Components;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Application.UI.Components;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Common.ArmatureExtension;
using JetBrains.DataFlow;
using JetBrains.DPA.Ide.Core;
using JetBrains.DPA.Ide.Core.Actions;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.DPA.Ide.Rider.DpaPresentationScope;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Host.Jobs
{
  public static class DpaIdeToolWindows
  {
    /// <summary>
    /// The presentation scope's registrations for the tool windows, over the solution's settings; returns the solution whose
    /// components the grid's actions reach.
    /// </summary>
    public static HostSolution Register(Lifetime lifetime, Builder builder, ISolutionStatistics statistics)
    {
      var shell = new ComponentContainer(lifetime).Register(new JetBrains.Application.Threading.Threading()).Register(new Clipboard())
        .Register(new SolutionsManager()).Compose();
      Shell.Instance = shell;
      var solution = new HostSolution(lifetime, shell);
      shell.GetComponent<SolutionsManager>().Solution = solution;
      builder.Treat<ISolution>().AsInstance(solution);
      builder.Treat<ILogger>().AsInstance(Logger.GetLogger("DpaIde"));
      builder.Treat<ISolutionStatistics>().AsInstance(statistics);
      builder.Treat<IScopeRunner>().AsCreated<OnPlaceScopeRunner>().AsSingleton(lifetime);
      builder.Treat<IHighlightingSettingsService>().AsCreated<HighlightingSettingsService>().AsSingleton(lifetime);
      builder.Treat<ActionGroupHost>().AsInstance(new ActionGroupHost());
      builder.Treat<IActionDefs>().AsInstance(new ActionDefs());
      builder.Treat<BeControlsDataRuleProvider>().AsInstance(new BeControlsDataRuleProvider());
      builder.Treat<ModifiedRangeStorage>().AsIs().AsSingleton(lifetime);
      builder.Treat<FilterByStackFrame>().AsIs().AsSingleton(lifetime);
      // The word-wrap icon, as the IDE hands it in (its model type is named by two of the host's stand-ins).
      TreatAsInstance(builder, new IconHostBase().Transform(JetBrains.Application.UI.Icons.CommonThemedIcons.CommonThemedIcons.Next.Id));
      builder.Treat<BuildConfigurationInfo>().AsInstance(new BuildConfigurationInfo(new BuildConfigurationId("Debug|Any CPU"), "Debug"));
      builder.Treat<HelpSystem>().AsInstance(new HelpSystem());
      builder.Treat<IEtwHostInstaller>().AsInstance(new NoCollectorToInstall());
      builder.Treat<ISqlDisableDevartMonitor>().AsInstance(new NoUnsupportedProvider());
      builder.Treat<SqlDisableDevartWarning>().AsIs().AsSingleton(lifetime);
      builder.Treat<IAspAutoDisabledSettings>().AsCreated<AspAutoDisabledSettings>().AsSingleton(lifetime);
      builder.Treat<IEnableInspectionsSettings>().AsCreated<EnableInspectionsSettings>().AsSingleton(lifetime);
      builder.Treat<IOptionsDialogViewOwner>().AsInstance(new PrintedOptionsDialog());
      builder.Treat<IdeCustomization>().AsIs().AsSingleton(lifetime);
      builder.Treat<IIssuePayloadFilterMatcher>().AsCreated<IssuePayloadFilterMatcher>().AsSingleton(lifetime);
      builder.Treat<Optional<IDpaAiAssistant>>().AsInstance(Optional<IDpaAiAssistant>.Null);
      builder.Treat<FilterSettings>().AsIs().AsSingleton(lifetime);
      builder.Treat<AllocationIssuesToolWindow>().AsIs().AsSingleton(lifetime);
      builder.Treat<SqlIssuesToolWindow>().AsIs().AsSingleton(lifetime);
      builder.Treat<AspIssuesToolWindow>().AsIs().AsSingleton(lifetime);
      builder.Treat<ThresholdsToolWindow>().AsIs().AsSingleton(lifetime);
      solution.Register(statistics).Register(builder.Build<FilterSettings>());
      return solution;
    }

    /// <summary>
    /// The frontend shows the tool window: 038's activator, registered as 038's scope configurator does, fills its tabs;
    /// prints the thresholds tab's rows.
    /// </summary>
    public static void Show(Lifetime lifetime, Builder builder, DpaModel model)
    {
      new RiderToolWindowContentActivator(model, new Lazy<AllocationIssuesToolWindow>(() => builder.Build<AllocationIssuesToolWindow>()),
        new Lazy<SqlIssuesToolWindow>(() => builder.Build<SqlIssuesToolWindow>()), new Lazy<AspIssuesToolWindow>(() => builder.Build<AspIssuesToolWindow>()),
        new Lazy<ThresholdsToolWindow>(() => builder.Build<ThresholdsToolWindow>()), lifetime);
      model.IsToolWindowVisible.Value = true;
      Console.WriteLine("thresholds tab:");
      foreach (var row in Find<BeLabel>(model.ThresholdsTab.Value))
        Console.WriteLine($"  {Text(row)}");
    }

    private static void TreatAsInstance<T>(Builder builder, T instance) => builder.Treat<T>().AsInstance(instance);

    /// <summary>The grid of a tool window's content.</summary>
    public static BeTreeGrid Grid(IssuesToolWindowBase window) => Find<BeTreeGrid>(window.Content).First();

    /// <summary>One line per row: the issue's type and the row's text (value, method, and what the issue is about).</summary>
    public static void Print(string title, IssuesToolWindowBase window)
    {
      var rows = Grid(window).Rows;
      Console.WriteLine($"{title}: {rows.Count} rows");
      foreach (var row in rows)
        Console.WriteLine($"  {((GridIssueNode) row.Node).IssueType}: {Text(row.Cells[0])}");
    }

    /// <summary>The rows of a tab the IDE's own tool window sends the frontend (none while the tab is empty), as Print shows them.</summary>
    public static List<string> TabRows(BeControl tab) => tab == null ? new List<string>() :
      Find<BeTreeGrid>(tab).SelectMany(grid => grid.Rows.ToList()).Select(row => $"{((GridIssueNode) row.Node).IssueType}: {Text(row.Cells[0])}").ToList();

    /// <summary>Selects the grid's row of the issue and runs the action on it, as the grid's context menu does.</summary>
    public static void Execute(IExecutableActionEx action, HostSolution solution, IssuesToolWindowBase window, IssueId issue)
    {
      var grid = Grid(window);
      foreach (var row in grid.Rows)
        row.Properties.Selected.Value = ((GridIssueNode) row.Node).IssueId.Equals(issue);
      var context = grid.GetDataContext(new DictionaryDataContext().With(ProjectModelDataConstants.SOLUTION, (ISolution) solution));
      Console.WriteLine($"{action.Name} on issue {issue}: {(action.Update(context) ? "available" : "not available")}");
      action.Execute(context);
    }

    private static string Text(BeControl control) => control switch
    {
      BeRichText text => string.Concat(text.Text.Parts.Select(part => part.Text)),
      BeLabel label => label.Text,
      _ => control.GetType().Name
    };

    private static IEnumerable<T> Find<T>(object control) where T : BeControl
    {
      if (control is T found)
        yield return found;
      foreach (var property in control.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
      {
        var value = property.GetValue(control);
        var children = value is BeControl child ? new object[] { child } : value is IEnumerable list and not string ? list.OfType<BeControl>().ToArray<object>() : Array.Empty<object>();
        foreach (var result in children.SelectMany(Find<T>))
          yield return result;
      }
    }

    /// <summary>An action of the grid's menus as the IDE runs it: updated against the context, then executed.</summary>
    public sealed class IExecutableActionEx
    {
      private readonly JetBrains.Application.UI.ActionsRevised.Menu.IExecutableAction myAction;

      public IExecutableActionEx(JetBrains.Application.UI.ActionsRevised.Menu.IExecutableAction action) => myAction = action;

      public string Name => myAction.GetType().Name;

      public bool Update(IDataContext context) => myAction.Update(context, new JetBrains.Application.UI.Actions.ActionPresentation(), () => true);

      public void Execute(IDataContext context) => myAction.Execute(context, () => { });
    }

    // No collector needs installing here.
    private sealed class NoCollectorToInstall : IEtwHostInstaller
    {
      public void Install() => Console.WriteLine("collector install asked for");
    }

    // The solution references no data provider the SQL inspections can't follow.
    private sealed class NoUnsupportedProvider : ISqlDisableDevartMonitor
    {
      public IProperty<bool> IsSqlDisabled { get; } = new Property<bool>("IsSqlDisabled", false);
    }

    internal sealed class PrintedOptionsDialog : IOptionsDialogViewOwner
    {
      public void Show(OptionsDialogParameters parameters) => Console.WriteLine($"options page {parameters.Page} opened");
    }
  }
}
