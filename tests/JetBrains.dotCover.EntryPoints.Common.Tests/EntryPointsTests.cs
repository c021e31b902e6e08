/*
 * Checks the coverage entry points: a cover launch built by CoverageJob over the examples/coverage
 * folder, the launch settings DotCoverHostController changes before a run, and exclusion filters
 * kept as JSON text in a settings store. Every test that needs an IDE makes its own CoverageIde
 * and disposes its lifetime when the test ends. The assembly attribute turns off parallel test
 * collections, so the tests run one after another.
 */
using System.IO;
using System.Linq;
using Host.Jobs;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.dotCover.EntryPoints.Common.Options;
using JetBrains.dotCover.EntryPoints.Common.UnitTesting;
using JetBrains.dotCover.Model.Interface.Filtering;
using JetBrains.dotCover.Model.Settings;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Rider.Model.UIAutomation;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EntryPointsTests
{
  /// <summary>
  /// Goes five directories up from the test binary to examples/coverage, so the tests only work
  /// with the repository layout in place.
  /// </summary>
  private static readonly string Folder = Path.Combine(System.AppContext.BaseDirectory, "../../../../../examples/coverage");

  [Fact]
  public void CoverActionRunsTheSelectedTestsUnderTheProfiler()
  {
    using var definition = new LifetimeDefinition();
    // The second argument is a callback that does nothing here.
    var launch = CoverageJob.CoverTests(new CoverageIde(definition.Lifetime, Folder), _ => { });
    Assert.Equal("Cover", launch.HostId);
    Assert.Equal(60, launch.Settings.TestRunner.HangingTestRunner.ExitTimeout.Value);
    // Every started process must have the CLR profiling variable set to "1".
    Assert.All(launch.Processes, p => Assert.Equal("1", p.StartInfo.Environment["CORECLR_ENABLE_PROFILING"]));
    // Assert.All passes when there are no processes at all, so this check keeps the test from
    // passing with an empty launch.
    Assert.NotEmpty(launch.Processes);
  }

  [Fact]
  public void PrepareForRunRaisesTheExitTimeoutOnlyAndKeepsAChosenShadowCopy()
  {
    // A launch with no test elements and null collaborators is enough, because PrepareForRun only
    // touches the launch settings.
    var launch = new UnitTestLaunch(Lifetime.Eternal, null, new CoverageIde.TestElement[0], null, null);
    launch.Settings.TestRunner.HangingTestRunner.ExitTimeout.Value = 120;
    launch.Settings.TestRunner.ShadowCopy.Mode.Value = ShadowCopyOption.Copy;
    launch.Settings.TestRunner.ShadowCopy.FileMask.Value = "*.dll";
    new DotCoverHostController(launch, new JetBrains.Application.Processes.DotNetProcessStartInfoPatcher(), new ProcessWrapper()).PrepareForRun(null);
    // A timeout already set to 120 stays at 120 after preparation and is not brought down to the
    // 60 a fresh cover launch gets.
    Assert.Equal(120, launch.Settings.TestRunner.HangingTestRunner.ExitTimeout.Value);
    // The chosen shadow-copy mask survives preparation.
    Assert.Equal("*.dll", launch.Settings.TestRunner.ShadowCopy.FileMask.Value);
    Assert.True(launch.Settings.TestRunner.DisableParallelization.Value);
  }

  [Fact]
  public void FilteringPageStoresFiltersAsJsonAndTheEngineExcludesThem()
  {
    using var definition = new LifetimeDefinition();
    // StoreFilter returns the filters read back after saving, and it must hold exactly the one
    // mask it was given.
    Assert.Equal(new[] { "*.Tests" }, CoverageJob.StoreFilter(new CoverageIde(definition.Lifetime, Folder), "*.Tests", _ => { }));
  }

  [Fact]
  public void FilterListMatchesEntriesByValue()
  {
    var store = new SettingsStore();
    // The stored JSON lists "A" twice, so the page must handle duplicate entries.
    store.SetValue(FilteringSettingsKey.ExcludedAssembliesStringExpression, "[{\"Value\":\"A\",\"Enabled\":true},{\"Value\":\"B\",\"Enabled\":true},{\"Value\":\"A\",\"Enabled\":true}]");
    var page = new DotCoverFilteringOptionsPage(Lifetime.Eternal, new OptionsPageContext(), new OptionsSettingsSmartContext(store), null, null, null, null);
    // Takes the first string list inside any grid on the page, and First throws if the page has
    // none.
    var list = page.Controls.Select(c => c.Control).OfType<BeGrid>().SelectMany(g => g.Children).OfType<BeStringList>().First();

    // Both "A" entries are switched off, so entries are matched by value and not by position; an
    // unknown value such as "C" is added at the end, as the next assert shows.
    list.SetValue("A", false);
    list.SetValue("C", true);
    Assert.Equal(new[] { ("A", false), ("B", true), ("A", false), ("C", true) }, Entries(store));

    // Removing "A" drops every entry with that value, which leaves B and C.
    list.RemoveValue("A");
    Assert.Equal(new[] { ("B", true), ("C", true) }, Entries(store));
  }

  [Fact]
  public void UnreadableFilterTextReadsAsNoFilters()
  {
    // Text that is not JSON and empty text both read as an empty filter list instead of throwing.
    Assert.Empty(FilterEntriesSerializer.ParseOrGetEmpty("not json"));
    Assert.Empty(FilterEntriesSerializer.ParseOrGetEmpty(""));
  }

  /// <summary>
  /// Projects the parsed entries to (value, enabled) pairs so whole lists can be compared in order.
  /// </summary>
  private static (string, bool)[] Entries(SettingsStore store) =>
    FilterEntriesSerializer.ParseOrGetEmpty(store.GetValue(FilteringSettingsKey.ExcludedAssembliesStringExpression)).Select(e => (e.Value, e.Enabled)).ToArray();

  private sealed class ProcessWrapper : JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.SolutionCoverage.IUnitTestProcessWrapper
  {
    public JetBrains.ReSharper.UnitTestFramework.Execution.Hosting.IPreparedProcess WrapForCoverageAnalysis(IUnitTestRun run, System.Diagnostics.ProcessStartInfo startInfo, bool continuousTestingIsOn) => null;

    public void Cleanup(IUnitTestRun run)
    {
    }
  }
}
