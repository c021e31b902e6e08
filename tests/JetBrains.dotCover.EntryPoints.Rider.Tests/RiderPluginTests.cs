/*
 * Tests the Rider-side coverage features. Each test drives one CoverageJob entry point against a
 * fresh CoverageIde over the examples/coverage folder: continuous testing on save, the licence
 * check for pencils, how the pencils split the highlighting mode, how indicator states reach the
 * RD model, the results tree, editor highlighting, and the per-document covering-test queries.
 * CoverageFolderTests instead runs the job over temporary folders it writes itself and checks its
 * exit codes and error output. Parallel test collections are turned off for the assembly.
 */
using System;
using System.IO;
using System.Linq;
using Host.Jobs;
using JetBrains.Application.Settings;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageIndicator.ViewModel.Interface;
using JetBrains.dotCover.Model.Interface.Highlighting;
using JetBrains.dotCover.Model.Settings;
using JetBrains.Lifetimes;
using JetBrains.Rd.Tasks;
using JetBrains.ReSharper.Feature.Services.Pencils.Filters;
using JetBrains.Rider.Model;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RiderPluginTests
{
  private static readonly string Folder = Path.Combine(System.AppContext.BaseDirectory, "../../../../../examples/coverage");

  [Fact]
  public void SavingRunsContinuousTestingOnlyWhileItIsOn()
  {
    using var definition = new LifetimeDefinition();
    // The job returns a pair of counts, and that pair must be exactly (0, 1).
    Assert.Equal((0, 1), CoverageJob.ContinuousTesting(new CoverageIde(definition.Lifetime, Folder), _ => { }));
  }

  [Fact]
  public void PencilIsRefusedWithoutALicence()
  {
    using var definition = new LifetimeDefinition();
    // The IDE built here has no licence, so turning the pencil on must report false.
    Assert.False(CoverageJob.TurnOnPencil(new CoverageIde(definition.Lifetime, Folder), _ => { }));
  }

  /// <summary>
  /// Pencil 0 owns the markers part and pencil 1 owns the full-line part. Turning a pencil on adds
  /// its part; for example, pencil 0 on OnlyFullLine gives MarkersAndFullLine. Turning it off
  /// removes its part. When the part being turned off is the only one shown, highlighting is
  /// disabled and the mode is kept, as in pencil 0 off on OnlyMarkers.
  /// </summary>
  [Theory]
  [InlineData(0, true, HighlightingMode.OnlyFullLine, true, HighlightingMode.MarkersAndFullLine)]
  [InlineData(0, false, HighlightingMode.MarkersAndFullLine, true, HighlightingMode.OnlyFullLine)]
  [InlineData(0, false, HighlightingMode.OnlyMarkers, false, HighlightingMode.OnlyMarkers)]
  [InlineData(1, true, HighlightingMode.OnlyMarkers, true, HighlightingMode.MarkersAndFullLine)]
  [InlineData(1, false, HighlightingMode.MarkersAndFullLine, true, HighlightingMode.OnlyMarkers)]
  [InlineData(1, false, HighlightingMode.OnlyFullLine, false, HighlightingMode.OnlyFullLine)]
  public void PencilsSwitchTheirPartOfTheHighlightingMode(int pencilIndex, bool on, HighlightingMode mode, bool enabledAfter, HighlightingMode modeAfter)
  {
    using var definition = new LifetimeDefinition();
    var ide = new CoverageIde(definition.Lifetime, Folder);
    var store = ide.Settings;
    // Highlighting starts enabled with the given mode, so each row checks one change away from a
    // known state.
    store.SetValue(EditorSettingsKey.HighlightingEnabledExpression, true);
    store.SetValue(EditorSettingsKey.HighlightingModeStringExpression, HighlightingModeSerializer.Serialize(mode));
    var pencil = CoverageJob.Pencils(ide)[pencilIndex];

    pencil.SetValue(on, store, store);

    Assert.Equal(enabledAfter, store.GetValue(EditorSettingsKey.HighlightingEnabledExpression));
    Assert.Equal(modeAfter, HighlightingModeSerializer.ParseOrGetDefault(store.GetValue(EditorSettingsKey.HighlightingModeStringExpression)));
    // The pencil reads back the value that was just set, whatever happened to the stored mode.
    Assert.Equal(on, pencil.GetValue(store));
  }

  [Fact]
  public void UnknownHighlightingModeReadsAsMarkersAndBackgrounds()
  {
    // An unrecognised mode string falls back to MarkersAndFullLine.
    Assert.Equal(HighlightingMode.MarkersAndFullLine, HighlightingModeSerializer.ParseOrGetDefault("LINES"));
  }

  /// <summary>
  /// The names do not line up one to one: CompletelyCovered shows as Covered, Covered as
  /// PartiallyCovered, and CoveredWithWarnings as NotCovered.
  /// </summary>
  [Theory]
  [InlineData(CoverageIndicatorState.CompletelyCovered, RdDotCoverCoverageIndicatorStateType.Covered)]
  [InlineData(CoverageIndicatorState.Covered, RdDotCoverCoverageIndicatorStateType.PartiallyCovered)]
  [InlineData(CoverageIndicatorState.CoveredWithWarnings, RdDotCoverCoverageIndicatorStateType.NotCovered)]
  [InlineData(CoverageIndicatorState.Error, RdDotCoverCoverageIndicatorStateType.Error)]
  public void IndicatorStateReachesTheFrontendUnderItsName(CoverageIndicatorState state, RdDotCoverCoverageIndicatorStateType shown)
  {
    using var definition = new LifetimeDefinition();
    var ide = new CoverageIde(definition.Lifetime, Folder);
    // Setting the view model's state must carry through to the frontend model property without any
    // other call.
    ide.Solution.GetComponent<ICoverageIndicatorViewModel>().State.Value = state;
    Assert.Equal(shown, ide.Model.StatusBarIndicatorHost.IndicatorState.Value);
  }
}

public class ResultsTreeTests
{
  private static readonly string Folder = Path.Combine(System.AppContext.BaseDirectory, "../../../../../examples/coverage");

  [Fact]
  public void FrontendReadsTheTreeWithPercentagesFindsAMethodAndNavigatesToIt()
  {
    using var definition = new LifetimeDefinition();
    var tree = CoverageJob.ResultsTree(new CoverageIde(definition.Lifetime, Folder), "Divide", _ => { });
    // Two of Divide's three statements are covered: 2/3 is 66.67, and the label shows it as 66%.
    Assert.Contains("Divide 66% (2/3)", tree);
    Assert.Contains("found: Divide; navigated to Calculator.cs:12", tree);
  }

  [Fact]
  public void WhileSearchingAFoundTypeExpandsAndItsMethodsHaveNoChildren()
  {
    using var definition = new LifetimeDefinition();
    var ide = new CoverageIde(definition.Lifetime, Folder);
    CoverageJob.ResultsTree(ide, "Calculator", _ => { });
    // Looks up the coverage tree of the frontend workspace that the model's browser currently
    // names.
    var tree = ide.Frontend.Workspaces[ide.Model.SolutionCoverageBrowser.WorkspaceId.Value].Snapshot.Value.CoverageTree;
    // Synchronous RD calls need timeouts so a stalled protocol fails the test instead of hanging
    // it.
    var timeouts = new RpcTimeouts(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(10));
    // Single throws unless exactly one child has that name, so a duplicate or missing node fails
    // the test.
    RdDotCoverCoverageNode Child(RdDotCoverCoverageNode node, string name) => tree.GetChildren.Sync(node.Id, timeouts).Single(n => n.Name == name);
    // The path goes through two levels both named Demo before reaching the Calculator type.
    var calculator = Child(Child(Child(tree.GetRoot.Sync(Unit.Instance, timeouts), "Demo"), "Demo"), "Calculator");
    Assert.True(tree.HasChildren.Sync(calculator.Id, timeouts));
    // A method under a found type reports no children, while the type itself can be expanded.
    Assert.False(tree.HasChildren.Sync(Child(calculator, "Add").Id, timeouts));
  }

  [Fact]
  public void EditorGetsMarkersAndBackgroundsPerModeAndThePencilHidesTheMarkers()
  {
    using var definition = new LifetimeDefinition();
    // The job returns one text per step. Occurrences are counted as split pieces minus one: step 0
    // has four markers only, step 1 has four backgrounds only, step 2 has both (eight ranges), and
    // step 3 has no markers left.
    var steps = CoverageJob.Highlighting(new CoverageIde(definition.Lifetime, Folder), "Calculator.cs", _ => { });
    Assert.Equal(4, steps[0].Split("Line Marker").Length - 1);
    Assert.DoesNotContain("Code Highlighter", steps[0]);
    Assert.Equal(4, steps[1].Split("Code Highlighter").Length - 1);
    Assert.DoesNotContain("Line Marker", steps[1]);
    Assert.Contains("Range=(181-222), AttributeId=dotCover Line Marker (Uncovered)", steps[2]);
    Assert.Equal(8, steps[2].Split("Range=").Length - 1);
    Assert.DoesNotContain("Line Marker", steps[3]);
  }

  [Fact]
  public void ExcludedAssembliesAreLeftOutOfTheTree()
  {
    using var definition = new LifetimeDefinition();
    var ide = new CoverageIde(definition.Lifetime, Folder);
    // The Demo.Tests assembly is in the workspace until the filter is stored on the same IDE, and
    // the next open of the workspace leaves it out.
    Assert.Contains(CoverageJob.OpenWorkspace(ide).Lines, l => l.Assembly == "Demo.Tests");
    CoverageJob.StoreFilter(ide, "*.Tests", _ => { });
    Assert.DoesNotContain(CoverageJob.OpenWorkspace(ide).Lines, l => l.Assembly == "Demo.Tests");
  }
}

public class DocumentCoverageTests
{
  private static readonly string Folder = Path.Combine(System.AppContext.BaseDirectory, "../../../../../examples/coverage");

  [Fact]
  public void NextUncoveredStatementMovesTheCaretToIt()
  {
    using var definition = new LifetimeDefinition();
    Assert.Equal(13, CoverageJob.DocumentSummary(new CoverageIde(definition.Lifetime, Folder), "Calculator.cs", _ => { }));
  }

  [Fact]
  public void CoveringTestsPopupListsEachCoveringTestOnce()
  {
    using var definition = new LifetimeDefinition();
    // Each covering test appears once, even when it covers several lines of the document.
    Assert.Equal(new[] { "Demo.Tests.AddTest", "Demo.Tests.DivideTest", "Demo.Tests.MixedTest" },
      CoverageJob.CoveringTests(new CoverageIde(definition.Lifetime, Folder), "Calculator.cs", _ => { }));
  }

  [Fact]
  public void CodeInsightOverACoveredMethodListsItsCoveringTests()
  {
    using var definition = new LifetimeDefinition();
    // Add is covered by AddTest and MixedTest but not by DivideTest.
    Assert.Equal(new[] { "Demo.Tests.AddTest", "Demo.Tests.MixedTest" },
      CoverageJob.CodeInsight(new CoverageIde(definition.Lifetime, Folder), "Calculator.cs", "Add", _ => { }));
  }

  [Fact]
  public void ShowCoveringTestsOnALineListsTheTestsThatRanIt()
  {
    using var definition = new LifetimeDefinition();
    Assert.Equal(new[] { "Demo.Tests.DivideTest" },
      CoverageJob.CoveringTestsOfLine(new CoverageIde(definition.Lifetime, Folder), "Calculator.cs", 12, _ => { }));
  }
}

public class CoverageFolderTests
{
  /// <summary>
  /// Writes src/Shapes.cs into a new temporary folder, and writes coverage.txt next to it only when
  /// coverage is not null, so a null argument gives a folder without a coverage file.
  /// </summary>
  private static string Folder(string source, string coverage)
  {
    var folder = Directory.CreateTempSubdirectory("coverage").FullName;
    Directory.CreateDirectory(Path.Combine(folder, "src"));
    File.WriteAllText(Path.Combine(folder, "src", "Shapes.cs"), source);
    if (coverage != null) File.WriteAllText(Path.Combine(folder, "coverage.txt"), coverage);
    return folder;
  }

  [Fact]
  public void JobRunsEachStepOnAFolderOfItsOwnWithItsFileInASubfolderAndLinesPastTheDocumentLeftOut()
  {
    var folder = Folder("namespace Geo\n{\n  class Circle\n  {\n    double Scale(double f)\n    {\n      if (f == 1)\n        return 1;\n      return f * 2;\n    }\n  }\n}\n",
      "Geo Geo.Circle Scale src/Shapes.cs 7 Geo.Specs.Scales=2\nGeo Geo.Circle Scale src/Shapes.cs 8\nGeo Geo.Circle Scale src/Shapes.cs 9 Geo.Specs.Scales=1\nGeo Geo.Circle Scale src/Shapes.cs 40\n");
    // Exit code 0 means every step succeeded on the folder.
    Assert.Equal(0, new CoverageJob().Run(new[] { folder }));
  }

  [Theory]
  [InlineData(null, "coverage.txt'")]
  [InlineData("Geo Geo.Circle Scale Shapes.cs 7 Geo.Specs.Scales=2\nGeo Geo.Circle Scale Shapes.cs 8 Geo.Specs.Scales=two\n", "coverage.txt:2: ")]
  public void MissingOrMalformedCoverageFileEndsTheJobWithOneLine(string coverage, string named)
  {
    var error = new StringWriter();
    var standardError = System.Console.Error;
    // Standard error is captured to count the job's message and is restored in finally, so a
    // failed assert does not leave it redirected for later tests.
    System.Console.SetError(error);
    try
    {
      Assert.Equal(1, new CoverageJob().Run(new[] { Folder("class C { }", coverage) }));
    }
    finally
    {
      System.Console.SetError(standardError);
    }
    // The job must report the failure in exactly one line.
    Assert.Single(error.ToString().TrimEnd().Split('\n'));
    Assert.Contains(named, error.ToString());
  }
}
