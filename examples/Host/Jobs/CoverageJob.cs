// Plays the IDE and its frontend for the coverage plug-ins on a solution folder: each step is one job of the plug-ins.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Rd.Tasks;
using JetBrains.Application.DataContext;
using JetBrains.DocumentModel;
using JetBrains.TextControl;
using JetBrains.TextControl.DataContext;
using JetBrains.RdBackend.Common.Features.TextControls;
using JetBrains.Platform.RdFramework.Actions.Backend;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.Interface;
using JetBrains.dotCover.EntryPoints.Rider.Backend.DocumentSummary.Actions;
using JetBrains.Rider.Model;
using JetBrains.dotCover.Workspace;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.Application.Settings;
using JetBrains.Core;
using JetBrains.dotCover.EntryPoints.Common.ContinuousTesting.Actions;
using JetBrains.dotCover.EntryPoints.Common.Options;
using JetBrains.dotCover.EntryPoints.Common.UnitTesting.Actions;
using JetBrains.dotCover.EntryPoints.Legacy.Filtering.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.Controller;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.Model.Settings;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Feature.Services.Pencils.Filters;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.dotCover.Model.Interface.Highlighting;
using JetBrains.RdBackend.Common.Features.Daemon;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.ReSharper.Daemon.CodeInsights;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.dotCover.EntryPoints.Legacy.PsiBasedSourceCodeInfo.Model.Interface;

namespace Host.Jobs
{
  public class CoverageJob : IHostJob
  {
    private static int ourWorkspaces;

    public string Name => "coverage";

    public string Usage => "<folder>: the coverage plug-ins on the solution in <folder> (coverage.txt: per-line hit counts)";

    public int Run(string[] args)
    {
      if (args.Length < 1)
      {
        Console.Error.WriteLine("usage: coverage <folder>");
        return 1;
      }
      using var definition = new LifetimeDefinition();
      CoverageIde ide;
      try
      {
        ide = new CoverageIde(definition.Lifetime, args[0]);
      }
      catch (Exception e) when (e is System.IO.IOException or FormatException)
      {
        Console.Error.WriteLine($"coverage: {e.Message}");
        return 1;
      }
      // The steps take their file, methods and lines from the snapshot the engine builds: the first source file of the folder that it covers.
      var snapshotLines = OpenWorkspace(ide).Lines;
      var file = snapshotLines.Select(l => l.File).FirstOrDefault(f => System.IO.File.Exists(System.IO.Path.Combine(ide.Folder, f)));
      if (file == null)
      {
        Console.Error.WriteLine($"coverage: no source file named in {System.IO.Path.Combine(ide.Folder, "coverage.txt")} is in {ide.Folder}");
        return 1;
      }
      var ok = CoverTests(ide, Console.WriteLine) != null;
      var document = OpenEditor(ide, file).Item1.Document;
      var statements = snapshotLines.Where(l => l.IsIn(document)).ToList();
      var covered = statements.Where(l => l.IsCovered).ToList();
      var uncovered = statements.Where(l => !l.IsCovered).Select(l => l.Line).ToList();
      var searched = (statements.FirstOrDefault(l => !l.IsCovered) ?? snapshotLines.First(l => l.File == file)).Method;
      var tree = ResultsTree(ide, searched, Console.WriteLine);
      ok &= snapshotLines.Any(l => l.Method.Contains(searched) && tree.EndsWith($"navigated to {l.File}:{l.Line}"));
      ok &= Highlighting(ide, file, Console.WriteLine)[0].Split("Line Marker").Length - 1 == statements.Count;
      ok &= uncovered.Count == 0 || uncovered.Contains(DocumentSummary(ide, file, Console.WriteLine));
      ok &= CoveringTests(ide, file, Console.WriteLine).Length == covered.SelectMany(l => l.TestHits.Keys).Distinct().Count();
      if (covered.Count > 0)
      {
        var method = covered[0].Method;
        ok &= CodeInsight(ide, file, method, Console.WriteLine).Length == covered.Where(l => l.Method == method).SelectMany(l => l.TestHits.Keys).Distinct().Count();
        ok &= CoveringTestsOfLine(ide, file, covered[0].Line, Console.WriteLine).Length == covered[0].TestHits.Count;
      }
      ok &= ContinuousTesting(ide, Console.WriteLine) == (0, 1);
      ok &= TurnOnPencil(ide, Console.WriteLine) == false;
      var assembly = snapshotLines.Last().Assembly;
      ok &= StoreFilter(ide, assembly, Console.WriteLine).Contains(assembly) && OpenWorkspace(ide).Lines.All(l => l.Assembly != assembly);
      Console.WriteLine(ok ? "all steps done" : "a step failed");
      return ok ? 0 : 1;
    }

    /// <summary>
    /// 1. The cover action runs the selected tests through the Cover host; returns the launch.
    /// </summary>
    public static UnitTestLaunch CoverTests(CoverageIde ide, Action<string> log)
    {
      var session = new UnitTestSession("Tests", new ElementsCriterion(ide.Tests), ide.Tests);
      var context = ide.Context()
        .With(UnitTestDataConstants.Session.CURRENT, session)
        .With(UnitTestDataConstants.Elements.SELECTED, new UnitTestElements(new ElementsCriterion(ide.Tests)));
      new CoverTestsInCurrentContextAction().Execute(context, null);
      var launch = UnitTestLauncher.Instance.LastLaunch;
      if (launch == null) return null;
      var runner = launch.Settings.TestRunner;
      log($"1. covered run through host '{launch.HostId}': synchronous events {runner.SynchronousEvents.Value}, exit timeout {runner.HangingTestRunner.ExitTimeout.Value}s, shadow copy {runner.ShadowCopy.Mode.Value} '{runner.ShadowCopy.FileMask.Value}'");
      foreach (var (startInfo, exitCode) in launch.Processes)
        log($"   process {startInfo.FileName} under the profiler (CORECLR_PROFILER={startInfo.Environment["CORECLR_PROFILER"]}) exited {exitCode}");
      log($"   session activated on start: {session.ActivationCount} time(s)");
      return launch;
    }

    /// <summary>
    /// Opens the solution's coverage workspace with the snapshot the engine builds from the hits, leaving out the excluded assemblies.
    /// </summary>
    public static CoverageSnapshot OpenWorkspace(CoverageIde ide)
    {
      var controller = (SolutionCoverageWorkspaceController) ide.Solution.GetComponent<ISolutionCoverageWorkspaceController>();
      var workspace = new CoverageWorkspace(ide.Solution.Lifetime, new WorkspaceId("solution-coverage-" + ++ourWorkspaces));
      var snapshot = workspace.LoadSnapshot(ide.Lines, ide.Shell.GetComponent<IFiltersProvider>().GetExcludedAssemblies());
      controller.Bind(workspace);
      return snapshot;
    }

    /// <summary>
    /// 2. The frontend reads the workspace's tree node by node, searches it and navigates from a found node; returns the printed tree and the navigation.
    /// </summary>
    public static string ResultsTree(CoverageIde ide, string search, Action<string> log)
    {
      var snapshot = OpenWorkspace(ide);
      var timeouts = new RpcTimeouts(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(10));
      // The frontend follows the backend's active workspace, the one just opened.
      var workspaceId = ide.Model.SolutionCoverageBrowser.WorkspaceId.Value;
      WaitFor(() => ide.Frontend.SolutionCoverageBrowser.WorkspaceId.Value == workspaceId ? workspaceId : null);
      var tree = WaitFor(() => ide.Frontend.Workspaces.TryGetValue(workspaceId, out var w) ? w.Snapshot.Value : null).CoverageTree;
      var lines = new List<string>();
      void Print(RdDotCoverCoverageNode node, string indent)
      {
        var marks = node.HighlightingRanges == null ? "" : " [found]";
        lines.Add($"{indent}{node.Name} {node.CoveragePercent}% ({node.TotalStatements - node.UncoveredStatements}/{node.TotalStatements}){marks}");
        foreach (var child in tree.GetChildren.Sync(node.Id, timeouts)) Print(child, indent + "  ");
      }
      Print(tree.GetRoot.Sync(Unit.Instance, timeouts), "   ");
      var finished = new System.Threading.ManualResetEventSlim();
      var searchModel = ide.Frontend.Workspaces[workspaceId].Snapshot.Value.Search;
      searchModel.SearchIsFinishedSignal.Advise(Lifetime.Eternal, _ => finished.Set());
      searchModel.SearchQuery.Fire(search);
      finished.Wait(TimeSpan.FromSeconds(5));
      var found = new List<RdDotCoverCoverageNode>();
      void Find(RdDotCoverCoverageNode node)
      {
        if (node.HighlightingRanges != null) found.Add(node);
        foreach (var child in tree.GetChildren.Sync(node.Id, timeouts)) Find(child);
      }
      Find(tree.GetRoot.Sync(Unit.Instance, timeouts));
      foreach (var node in found) tree.Navigate.Fire(node.Id);
      WaitFor(() => snapshot.LastNavigation);
      lines.Add($"   search '{search}' found: {string.Join(", ", found.Select(n => n.Name))}; navigated to {snapshot.LastNavigation}");
      log("2. results tree (frontend, over the protocol):");
      foreach (var line in lines) log(line);
      return string.Join("\n", lines);
    }

    /// <summary>
    /// Opens the document in an editor of the frontend, with the coverage workspace active; returns the editor and the context of its actions.
    /// </summary>
    public static (TextControl, DictionaryDataContext) OpenEditor(CoverageIde ide, string file)
    {
      if (ide.Editors.TryGetValue(file, out var open)) return open;
      var workspaceSnapshot = OpenWorkspace(ide);
      var tracker = ide.Solution.GetComponent<IActiveWorkspaceTracker>();
      var controller = (SolutionCoverageWorkspaceController) ide.Solution.GetComponent<ISolutionCoverageWorkspaceController>();
      controller.TryExecuteWithWorkspace(w => tracker.ActiveWorkspace.Value = w);
      var editor = new TextControl(new FileDocument(System.IO.Path.Combine(ide.Folder, file)));
      ((TextControlHost) ide.Solution.GetComponent<ITextControlHost>()).Open(ide.Solution.Lifetime, editor.GetTextControlId(), editor);
      var context = ide.Context().With(TextControlDataConstants.TEXT_CONTROL, (ITextControl) editor);
      foreach (var provider in ide.Shell.GetComponents<IRdDataRuleProvider>())
      foreach (var rule in provider.GetDataRules(new TextControlConstant(editor.GetTextControlId())))
        rule.AddTo(context);
      return ide.Editors[file] = (editor, context);
    }

    /// <summary>
    /// 3. The open document's markup gets the coverage highlighters of each highlighting mode, then the line markers pencil turns them off; returns what was drawn at each step.
    /// </summary>
    public static string[] Highlighting(CoverageIde ide, string file, Action<string> log)
    {
      var (editor, _) = OpenEditor(ide, file);
      var store = ide.Settings;
      store.SetValue(EditorSettingsKey.HighlightingEnabledExpression, true);
      var markup = new RiderMarkupModelContributor(new DocumentMarkup(editor.Document));
      ide.Solution.GetComponent<IMarkupAdaptersProvider>().MarkupAdapters.Add(markup);
      string Drawn()
      {
        System.Threading.Thread.Sleep(300);
        return string.Join(" ", markup.Highlighters.Values.ToList().Select(h => h.ToString()).OrderBy(h => h));
      }
      var steps = new List<string>();
      log($"3. coverage highlighters of {file}:");
      foreach (var mode in new[] { HighlightingMode.OnlyMarkers, HighlightingMode.OnlyFullLine, HighlightingMode.MarkersAndFullLine })
      {
        store.SetValue(EditorSettingsKey.HighlightingModeStringExpression, HighlightingModeSerializer.Serialize(mode));
        steps.Add(Drawn());
        log($"   {mode}: {steps[^1]}");
      }
      var pencil = Pencils(ide).First();
      pencil.SetValue(false, store, store);
      steps.Add(Drawn());
      log($"   pencil '{pencil.PresentableText}' off: [{steps[^1]}]");
      return steps.ToArray();
    }

    /// <summary>
    /// 5. The document's summary reaches the frontend; "next uncovered statement" moves the caret; returns the caret's line.
    /// </summary>
    public static int DocumentSummary(CoverageIde ide, string file, Action<string> log)
    {
      var (editor, context) = OpenEditor(ide, file);
      var indicator = WaitFor(() => ide.Frontend.DocumentSummaryHost.Indicators.TryGetValue(editor.GetTextControlId(), out var i) ? i : null);
      var action = new RiderDocumentSummaryAction();
      var presentation = new JetBrains.Application.UI.Actions.ActionPresentation();
      var enabled = action.Update(context, presentation, null);
      var before = editor.Caret.Line;
      action.Execute(context, null);
      log($"5. document summary of {file} in the frontend: {indicator?.State}, '{string.Join(" / ", indicator?.ToolTip.Lines.Select(l => string.Concat(l.Parts.Select(p => p.Text))) ?? new string[0])}'");
      log($"   action '{presentation.Text}' enabled {enabled}: caret line {before} -> {editor.Caret.Line} ('{editor.Document.Lines[editor.Caret.Line - 1].Trim()}')");
      return editor.Caret.Line;
    }

    /// <summary>
    /// 4. The covering tests popup of the document lists the tests that cover its lines; returns their names as the frontend got them.
    /// </summary>
    public static string[] CoveringTests(CoverageIde ide, string file, Action<string> log)
    {
      var (_, context) = OpenEditor(ide, file);
      // The IDE creates actions by their attribute.
      var actionType = typeof(RiderDocumentSummaryAction).Assembly.GetTypes()
        .Single(t => t.Name == "RiderShowDocumentSummaryTestsAction" && t.IsDefined(typeof(JetBrains.Application.UI.ActionsRevised.Menu.ActionAttribute), false));
      var action = (JetBrains.Application.UI.ActionsRevised.Menu.IExecutableAction) Activator.CreateInstance(actionType, true);
      action.Execute(context, null);
      var popup = WaitFor(() => ide.Frontend.CoveringTestsPopupsHost.Popups.Values.LastOrDefault()?.Popup.Value);
      WaitFor(() => popup?.Finished.Value == true && popup.Tests.All(t => t.Presentation != null) ? popup : null);
      var tests = popup?.Tests.Select(t => string.Concat(t.Presentation?.Parts.Select(p => p.Text) ?? new string[0])).ToArray() ?? new string[0];
      log($"4. covering tests popup for {file} in the frontend: {string.Join(", ", tests)}");
      return tests;
    }

    /// <summary>
    /// 4. "Show covering tests" on a covered line of the editor opens a popup of the tests that ran it; returns their names as the frontend got them.
    /// </summary>
    public static string[] CoveringTestsOfLine(CoverageIde ide, string file, int line, Action<string> log)
    {
      var (editor, context) = OpenEditor(ide, file);
      editor.Caret.MoveToLine(line);
      var popups = ide.Frontend.CoveringTestsPopupsHost.Popups;
      var before = popups.Keys.ToList();
      var actionType = typeof(RiderDocumentSummaryAction).Assembly.GetTypes().Single(t => t.Name == "RiderShowCoveringTestsEditorContextAction");
      var action = (JetBrains.Application.UI.ActionsRevised.Menu.IExecutableAction) Activator.CreateInstance(actionType, true);
      action.Execute(context, null);
      var popup = WaitFor(() => popups.Where(p => !before.Contains(p.Key)).Select(p => p.Value.Popup.Value).FirstOrDefault());
      WaitFor(() => popup?.Finished.Value == true && popup.Tests.All(t => t.Presentation != null) ? popup : null);
      var tests = popup?.Tests.Select(t => string.Concat(t.Presentation?.Parts.Select(p => p.Text) ?? new string[0])).ToArray() ?? new string[0];
      log($"4. covering tests of line {line} ('{editor.Document.Lines[line - 1].Trim()}') in the frontend: {string.Join(", ", tests)}");
      return tests;
    }

    /// <summary>
    /// 4. The code-insight entry over a covered method's name lists the tests that cover it; returns their names.
    /// </summary>
    public static string[] CodeInsight(CoverageIde ide, string file, string method, Action<string> log)
    {
      var (editor, _) = OpenEditor(ide, file);
      var markup = (DocumentMarkup) ide.Solution.GetComponent<IDocumentMarkupManager>().TryGetMarkupModel(editor.Document);
      // The entry stands over the name of the method's declaration, as the solution's code model finds it.
      var name = ide.Solution.GetComponent<IPsiDeclarationsInfoCollector>().GetDeclarationsInfo(editor.Document)
        .FirstOrDefault(d => d.SourceCodeInfo.MemberName == method && d.NameRange != null)?.NameRange;
      var insight = name == null ? null : WaitFor(() => markup.GetHighlighters("CoveringTestsCodeInsights")
        .FirstOrDefault(h => h.Range == name)?.GetHighlighting<CodeInsightsHighlighting>());
      if (insight == null)
      {
        log($"4. no code insight over {method} in {file}");
        return new string[0];
      }
      // The entry keeps the coverage it was made from, as the frontend's click on it would use.
      var details = (IUnitTestsCoverageDetails) insight.GetType().GetProperty("CoverageDetails")!.GetValue(insight)!;
      var tests = details.GetCoveringTests().Select(t => t.First.ShortName).ToArray();
      log($"4. code insight over {method} in {file}: '{string.Concat(insight.Entry.Text.Parts.Select(p => p.Text))}' ({insight.Entry.Tooltip}): {string.Join(", ", tests)}");
      return tests;
    }

    private static T WaitFor<T>(Func<T> get) where T : class
    {
      for (var i = 0; i < 100; i++)
      {
        if (TryGet(get) is { } value) return value;
        System.Threading.Thread.Sleep(50);
      }
      return get();
    }

    // The frontend's maps and lists change on the wire's thread; a read that meets a change is tried again.
    private static T TryGet<T>(Func<T> get) where T : class
    {
      try { return get(); }
      catch (InvalidOperationException) { return null; }
    }

    /// <summary>
    /// 6. Saves with continuous testing off, then on; returns the number of runs after each save.
    /// </summary>
    public static (int, int) ContinuousTesting(CoverageIde ide, Action<string> log)
    {
      ide.Settings.SetValue(ContinuousTestingSettingsKey.TriggerOnSaveExpression, true);
      var controller = (ContinuousTestingController) ide.Solution.GetComponent<IContinuousTestingController>();
      controller.SetTests(null, new UnitTestElements(new ElementsCriterion(ide.Tests)), false);
      ide.Model.IdeActionsNotifier.SaveActionPerformed.Fire(Unit.Instance);
      var off = controller.Runs.Count;
      new DotCoverToggleContinuousTestingAction().Execute(ide.Context(), null);
      ide.Model.IdeActionsNotifier.SaveActionPerformed.Fire(Unit.Instance);
      var on = controller.Runs.Count;
      log($"6. continuous testing off: save -> {off} run(s); toggled on ({controller.ContinuousTestingEnabled()}): save -> {on} run(s) of {controller.Session.Elements.Count} test(s)");
      return (off, on);
    }

    /// <summary>
    /// 7. Turns the line markers pencil on; the frontend is asked to check the licence and, unlicensed, turns it off again. Returns the pencil's value.
    /// </summary>
    public static bool TurnOnPencil(CoverageIde ide, Action<string> log)
    {
      var store = ide.Settings;
      store.SetValue(EditorSettingsKey.HighlightingEnabledExpression, false);
      var pencil = Pencils(ide).First();
      var checks = 0;
      ide.Model.LicenseHost.CheckLicenseRequested.Advise(Lifetime.Eternal, _ =>
      {
        checks++;
        if (!CoverageIde.IsLicensed()) pencil.SetValue(false, store, store);
      });
      pencil.SetValue(true, store, store);
      var value = pencil.GetValue(store);
      log($"7. pencil '{pencil.PresentableText}' turned on: licence checks asked {checks}, licensed {CoverageIde.IsLicensed()} -> pencil {(value ? "on" : "off (refused)")}");
      return value;
    }

    /// <summary>The coverage pencils that the solution's pencils provider offers.</summary>
    public static ICustomPencilsFilter[] Pencils(CoverageIde ide) =>
      ide.Solution.GetComponents<IPencilsFiltersProvider>().Single()
        .GetFilters(Lifetime.Eternal, ide.Solution, ide.Shell.GetComponent<ISettingsStore>()).OfType<ICustomPencilsFilter>().ToArray();

    /// <summary>
    /// 8. Adds an assembly filter on the filtering options page; returns the masks the engine then excludes.
    /// </summary>
    public static string[] StoreFilter(CoverageIde ide, string mask, Action<string> log)
    {
      var context = new OptionsSettingsSmartContext(ide.Settings);
      var page = new DotCoverFilteringOptionsPage(Lifetime.Eternal, new OptionsPageContext { IsRider = true }, context, null, null, null, null);
      var list = page.Controls.Select(c => c.Control).OfType<JetBrains.Rider.Model.UIAutomation.BeGrid>().SelectMany(g => g.Children).OfType<BeStringList>().First();
      list.SetValue(mask, true);
      var excluded = ide.Shell.GetComponent<IFiltersProvider>().GetExcludedAssemblies();
      var assemblies = OpenWorkspace(ide).Lines.Select(l => l.Assembly).Distinct();
      log($"8. '{list.Header}' stored as {ide.Settings.GetValue(FilteringSettingsKey.ExcludedAssembliesStringExpression)}; excluded assemblies: {string.Join(", ", excluded)}; assemblies in the tree: {string.Join(", ", assemblies)}");
      return excluded;
    }
  }
}
