/*
 * Builds RiderDotTraceFiltersPanel over one set of filters and clicks its toolbar buttons as the
 * frontend would. The filters are a native-code toggle, a thread filter with a time per thread,
 * the call-tree filter, and an analysis-subject radio group. A button click shows a popup through
 * the shell's JetPopupMenus, and clicking an item there applies its value. Each button's
 * AppliedValue and the reset button's Enabled follow the filters. The Shell.Instance collection
 * runs this test in sequence with the others that set the global shell.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.UI.Controls.JetPopupMenu;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Remoting;
using JetBrains.DotTrace.DataStructures.CallTree;
using JetBrains.DotTrace.DataStructures.Filters;
using JetBrains.DotTrace.Features.Filtration;
using JetBrains.DotTrace.Features.Filtration.InstantiatedFilters;
using JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.Filters;
using JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

[Collection("Shell.Instance")]
public class FiltersPanelTests
{
  /// <summary>
  /// One object serves as both the data container and the remotable pair, with the same value on
  /// both sides.
  /// </summary>
  private sealed class Container<T>(T data) : IDataContainer<T>, IRemotablePair<T>
  {
    public T Data => data;
    public T Value => data;
  }

  /// <summary>
  /// Gives the panel the radio group whose subjects fill the Events popup.
  /// </summary>
  private sealed class Subjects(FilterRadioGroup group) : IAnalysisSubjectContainer
  {
    public FilterRadioGroup AnalysisSubjectGroup => group;
  }

  [Fact]
  public void AFilterValuePickedInThePopupIsAppliedAndTheResetButtonClearsEveryFilter()
  {
    using var ide = new ProfilerIde();
    ide.Start();
    ide.OpenSolution();
    ReSharper.Resources.Shell.Shell.Instance = ide.Shell;
    using var lifetime = new LifetimeDefinition();
    // Main has 300 and Worker 100. These numbers drive both the popup order and the shares checked
    // below.
    var threads = new EnumFilterPanelModel<string, TimePayload>(new FilterHeader("Thread", "threads", null),
      new Dictionary<string, TimePayload> { ["Worker"] = new(100), ["Main"] = new(300) });
    var native = new ToggleFilterInfo(new FilterNameModel("Native code", null, DataProviders.CreateConst<string>(null)), DataProviders.CreateConst(true));
    // The filters hold one toggle and one expander. The panel adds the events and call-tree
    // buttons on top of them.
    var filters = new Container<InstantiatedFilters>(new InstantiatedFilters(new[] { native }, new[] { (new ExpanderKey("Threads"), threads) }));
    var menus = ide.Shell.GetComponent<JetPopupMenus>();
    var panel = new RiderDotTraceFiltersPanel(new Container<IRemotablePair<DataPipeLifetime>>(new Container<DataPipeLifetime>(new DataPipeLifetime(lifetime.Lifetime))),
      new ClearFiltersModelBuilder(filters), filters, new IconHostBase(), null, null, menus,
      new Subjects(new FilterRadioGroup { Subjects = new[] { "CPU time", "Wall time" } }), new Container<FilterPresentationMode>(FilterPresentationMode.Default));

    // The toolbar's buttons come in the order reset, events, toggle, thread, call tree. The tuple
    // below depends on that order.
    var buttons = ((BeToolbar) panel.Data).Items.OfType<FilterButton>().ToArray();
    var (reset, events, toggle, thread, callTree) = (buttons[0], (EnumFilterButton) buttons[1], (EnumFilterButton) buttons[2], (EnumFilterButton) buttons[3], (EnumFilterButton) buttons[4]);
    Assert.Equal(new[] { "Events", "Native code", "Thread", "Call Tree" }, buttons.Skip(1).Cast<EnumFilterButton>().Select(b => b.Header));
    // Before any pick, the thread button shows All and is not applied, and reset is disabled.
    Assert.Equal(new AppliedValue("All", false, true), thread.AppliedValue.Value);
    Assert.False(reset.Enabled.Value);

    // The frontend opens the threads popup: the "all" row, then the threads by time, each with its time and share.
    thread.OnClick.Fire(new FilterButtonClick("threads-button"));
    var menu = menus.Shown!;
    // After the first row, threads are listed by time from most to least, so Main (300) comes
    // before Worker (100).
    Assert.Equal(new object[] { "Main", "Worker" }, menu.ItemKeys.Skip(1));
    var main = new JetPopupMenu.DescribeItemArgs("Main");
    menu.DescribeItem.Fire(main);
    // Main's share is 300 / (300 + 100) = 75.00%, shown next to its 300 ms.
    Assert.Equal("  300 ms   75.00%   ", main.Descriptor.ShortcutText.Text);
    // Picking Worker applies it at once, and reset becomes enabled.
    menu.ItemClicked.Fire("Worker");
    Assert.Equal(new AppliedValue("Worker", true, true), thread.AppliedValue.Value);
    Assert.True(reset.Enabled.Value);

    toggle.OnClick.Fire(new FilterButtonClick("toggle-button"));
    // The toggle popup's item key true turns the native filter On.
    menus.Shown!.ItemClicked.Fire(true);
    Assert.Equal(new AppliedValue("On", true, true), toggle.AppliedValue.Value);
    events.OnClick.Fire(new FilterButtonClick("events-button"));
    ((FilterItem) menus.Shown!.ItemKeys[1]).Select();
    Assert.Equal(new AppliedValue("Wall time", true, true), events.AppliedValue.Value);

    // A click with no anchor clears that filter; the reset button clears the rest.
    thread.OnClick.Fire(new FilterButtonClick(null));
    Assert.Equal(new AppliedValue("All", false, true), thread.AppliedValue.Value);
    // The call-tree filter is applied on the filters directly, not through a popup, and its button
    // still follows it.
    filters.Data.CallTree.Apply("App.Main");
    Assert.Equal(new AppliedValue("App.Main", true, true), callTree.AppliedValue.Value);
    // Reset clears the toggle and the call-tree filter, then disables itself.
    reset.OnClick.Fire(new FilterButtonClick(null));
    Assert.Equal(new AppliedValue("Off", false, true), toggle.AppliedValue.Value);
    Assert.Equal(new AppliedValue("All", false, false), callTree.AppliedValue.Value);
    Assert.False(reset.Enabled.Value);
  }
}
