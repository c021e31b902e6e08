/*
 * Builds the call-tree toolbar for a snapshot view in Rider, with back and forward navigation
 * buttons, a backtraces toggle, flame-graph and top-methods toggles and, when available, a
 * group-by-thread toggle. The constructor captures the roots stack and the panel model's signals,
 * and CreateToolbar composes the controls, binding each one to the lifetime it receives. The
 * backtraces toggle works both ways: the stack's direction sets its checked state, and user clicks
 * change the stack's direction.
 */
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.Features.Actions.CallTree;
using JetBrains.DotTrace.Features.CallTree.Roots;
using JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.CallTree;
using JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local;
using JetBrains.DotTrace.Ide.Rider.Settings;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Lifetimes;
using JetBrains.DotTrace.DataStructures;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.DataStructures.resources.DotTraceCore;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features
{
  [SnapshotComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderDotTraceCallTreeToolbar
  {
    readonly IActionDefs myActionDefs;
    readonly ICallTreeRootsStack myRootStack;
    readonly IRiderViewSettingsProvider myViewSettings;
    readonly IIconHost myIconHost;
    readonly IDataSink<bool> myGroupByThreadAvailable;
    readonly IDataProvider<bool> myGroupByThreadIsEnabled;

    public RiderDotTraceCallTreeToolbar(Lifetime lifetime, IActionDefs actionDefs, [NotNull] IDataContainer<ICallTreeRootsStack> rootStack, IRiderViewSettingsProvider viewSettings, IIconHost iconHost, CallTreePanelModel callTreePanelModel)
    {
      myActionDefs = actionDefs;
      myRootStack = rootStack.Data;
      myViewSettings = viewSettings;
      myIconHost = iconHost;
      // Availability is wrapped as a sink tied to the component lifetime so that its current Value
      // can be read when a toolbar is built.
      myGroupByThreadAvailable = callTreePanelModel.IsGroupByThreadAvailable.ToSink(lifetime);
      // The root-node signal later drives whether the group-by-thread toggle is enabled.
      myGroupByThreadIsEnabled = callTreePanelModel.IsRootNode;
    }

    public BeToolbar CreateToolbar(Lifetime lifetime, bool disableBacktracesButton = false)
    {
      var result = BeContainerExtensions.InToolbar(BeControls.GetEmptyGrid(GridOrientation.Vertical), "");
      result.AddItem(BeControls.GetActionButton(myActionDefs.GetActionId<CallTreeContextMenu>(), myActionDefs.GetActionId<CallTreeNavigateBackAction>(), ""))
        .AddItem(BeControls.GetActionButton(myActionDefs.GetActionId<CallTreeContextMenu>(), myActionDefs.GetActionId<CallTreeNavigateForwardAction>(), ""));
      result.AddItem(CreateBacktracesToggle(lifetime, myViewSettings, disableBacktracesButton));
      result.AddItem(RiderViewSettingsProvider.CreateFlameGraphToggle(lifetime, myViewSettings, myIconHost));
      result.AddItem(RiderViewSettingsProvider.CreateTopMethodsToggle(lifetime, myViewSettings, myIconHost));
      // Availability is read only once, here, so the button is not added or removed if
      // availability changes afterwards.
      if (myGroupByThreadAvailable.Value)
        result.AddItem(CreateGroupByThreadToggle(lifetime));
      return result;
    }

    BeToggleButton CreateGroupByThreadToggle(Lifetime lifetime)
    {
      var b = RiderViewSettingsProvider.CreateGroupByThreadsToggle(lifetime, myViewSettings, myIconHost);
      // The toggle is enabled only while the root-node signal is true.
      myGroupByThreadIsEnabled.BindToRd(lifetime, b.Enabled);
      return b;
    }

    BeToggleButton CreateBacktracesToggle(Lifetime lifetime, IRiderViewSettingsProvider riderViewSettingsProvider, bool disable = false)
    {
      var text = DataStructures.Resources.UIResources.Backtraces_Header;
      var backTracesToggle = BeControls.GetToggleButton(
        BeCreationExtensions.GetBeLabel(" " + text + " ", BeControls.GetIcon(DataStructures.resources.DotTraceCore.ThemedIcons.DotTraceCoreThemedIcons.BackTraces.Id, myIconHost)), 
        lifetime, text, "");
      if (disable)
      {
        // When disabled, the toggle is forced off and gets no bindings, so it never changes the
        // roots stack direction.
        backTracesToggle.Enabled.Value = false;
        backTracesToggle.IsChecked.Value = false;
      }
      else
      {
        // Enabled requires both backtraces on the stack and the flame graph hidden, so turning the
        // flame graph on disables the toggle even when backtraces exist.
        myRootStack.HasBacktraces.And(riderViewSettingsProvider.ShowFlameGraph.Invert()).BindToRd(lifetime, backTracesToggle.Enabled);
        myRootStack.IsBacktrace.BindToRd(lifetime, backTracesToggle.IsChecked);

        // Each change to the checked state is passed to the roots stack as the new direction.
        backTracesToggle.IsChecked.Change.Advise(lifetime, v => myRootStack.ChangeDirection(v)); 
      }
      return backTracesToggle;
    }
  }
}
