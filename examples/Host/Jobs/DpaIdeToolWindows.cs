// Plays the IDE frontend's side of 037's issue tool windows in the solution's DPA tool window: reads the rows of its tabs
// and the thresholds tab, selects one and runs the grid's actions on it (copy, exclude by method, mark as fixed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Options;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;

namespace Host.Jobs
{
  public static class DpaIdeToolWindows
  {
    /// <summary>The thresholds tab's rows, one per issue type.</summary>
    public static List<string> PrintThresholds(DpaModel model)
    {
      var rows = Find<BeLabel>(model.ThresholdsTab.Value).Select(Text).ToList();
      Console.WriteLine("thresholds tab:");
      rows.ForEach(row => Console.WriteLine($"  {row}"));
      return rows;
    }

    /// <summary>The rows of a tab the IDE's own tool window sends the frontend (none while the tab is empty): the issue's type and the row's text (value, method, and what the issue is about).</summary>
    public static List<string> TabRows(BeControl tab) => Rows(tab).Select(row => $"{((GridIssueNode) row.Node).IssueType}: {Text(row.Cells[0])}").ToList();

    private static List<BeTreeGridRow> Rows(BeControl tab) => tab == null ? new List<BeTreeGridRow>() : Find<BeTreeGrid>(tab).SelectMany(grid => grid.Rows.ToList()).ToList();

    /// <summary>The first row's issue of the type in the tab.</summary>
    public static IssueId IssueOf(BeControl tab, IssueType type) => Rows(tab).Select(row => (GridIssueNode) row.Node).First(node => node.IssueType == type).IssueId;

    /// <summary>Selects the tab grid's row of the issue and runs the action on it, as the grid's context menu does.</summary>
    public static void Execute(IExecutableActionEx action, HostSolution solution, BeControl tab, IssueId issue)
    {
      var grid = Find<BeTreeGrid>(tab).First();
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

    public static IEnumerable<T> Find<T>(object control) where T : BeControl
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

    /// <summary>The string lists of an options page, one line per item as the page presents it.</summary>
    public static List<string> PrintLists(string page, BeSimpleOptionsPage options)
    {
      var lines = options.Controls.SelectMany(control => Find<BeStringList>(control.Control))
        .SelectMany(list => list.PresentedItems.Select(item => $"{list.Header} {item}")).ToList();
      Console.WriteLine($"{page} options page:");
      lines.ForEach(line => Console.WriteLine($"  {line}"));
      return lines;
    }

    /// <summary>
    /// The frontend's dialogs: the user types the texts into an options page's edit dialog, box by box (null leaves
    /// a box as it is), and confirms it.
    /// </summary>
    public sealed class FrontendDialogs : IDialogHost
    {
      public string[] Texts { get; set; } = [];

      public void Show(Func<JetBrains.Lifetimes.Lifetime, BeControl> createDialog)
      {
        var dialog = (JetBrains.IDE.UI.Options.BeDialog) createDialog(JetBrains.Lifetimes.Lifetime.Eternal);
        foreach (var (box, text) in Find<BeTextBox>(dialog.Content).Zip(Texts).Where(pair => pair.Second != null))
          box.Text.Value = text;
        Console.WriteLine($"dialog \"{dialog.Title}\": {string.Join(", ", Texts.Select(text => text ?? "-"))}, OK");
        dialog.Ok();
      }
    }

    internal sealed class PrintedOptionsDialog : IOptionsDialogViewOwner
    {
      public void Show(OptionsDialogParameters parameters) => Console.WriteLine($"options page {parameters.Page} opened");
    }
  }
}
