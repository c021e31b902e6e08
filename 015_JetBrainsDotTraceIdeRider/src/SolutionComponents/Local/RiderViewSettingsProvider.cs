/*
 * Exposes four boolean view switches as data controllers and builds toolbar toggle buttons that
 * are bound to them. The flame-graph switch is an in-memory value that starts at false and is not
 * kept in settings. The other three read and write application-wide settings entries for the
 * component's lifetime. Each static factory pads the resource name, adds a themed icon, wraps both
 * in a toggle button and binds the checked state two ways to the matching controller. Clicking the
 * button then changes the value, and a value change updates the button.
 */
using JetBrains.Application.Settings;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.DotTrace.DataStructures.Settings;
using JetBrains.DotTrace.DataStructures.resources.DotTraceCore.ThemedIcons;
using JetBrains.DotTrace.Ide.Rider.Settings;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local
{
  using Common = JetBrains.Common; // 'Common.Util...' below means the platform's, not the profiler's JetBrains.DotTrace.Common
  [SolutionComponent]
  public class RiderViewSettingsProvider : IRiderViewSettingsProvider
  {
    public RiderViewSettingsProvider(Lifetime lifetime, ISettingsStore settingsStore)
    {
      ShowFlameGraph = Common.Util.DataPipes.DataProviders.Create(false);

      // Top methods and thread grouping go through this transient binding, while the
      // disk-management switch below uses a store bound live for the lifetime.
      var boundSettingsStore = settingsStore.BindToContextTransient(ContextRange.ApplicationWide);
      ShowTopMethods = boundSettingsStore.GetValueController<RiderIntegrationViewOptions, bool>(lifetime, s => s.ShowTopMethods);
      GroupByThread = boundSettingsStore.GetValueController<CallTreePresentationSettings, bool>(lifetime, s => s.GroupByThread);
      var liveBoundSettingsStore = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);
      ShowDiskManagementTab = liveBoundSettingsStore.GetValueController<RiderIntegrationViewOptions, bool>(lifetime, s => s.ShowDiskManagementTab);
    }

    public Common.Util.DataPipes.IDataController<bool> ShowFlameGraph { get; }
    public Common.Util.DataPipes.IDataController<bool> ShowTopMethods { get; }
    public Common.Util.DataPipes.IDataController<bool> GroupByThread { get; }
    public Common.Util.DataPipes.IDataController<bool> ShowDiskManagementTab { get; }

    public static BeToggleButton CreateFlameGraphToggle(Lifetime lifetime, IRiderViewSettingsProvider riderViewSettingsProvider, IIconHost iconHostBase)
    {
      var name = UIResources.FlameGraph_ToggleButtonText;
      // The name gets one space on each side, so a name N shows as " N ". Unlike the other two
      // toggles, the tooltip here is a separate resource instead of the name.
      var toggleButton = string.Format(" {0} ", name).GetBeLabel(DotTraceCoreThemedIcons.FlameGraph.Id.GetIcon(iconHostBase)).GetToggleButton(lifetime, UIResources.FlameGraph_ToggleButtonTooltip);
      riderViewSettingsProvider.ShowFlameGraph.BindTwoWayRd(lifetime, toggleButton.IsChecked);
      return toggleButton;
    }

    public static BeToggleButton CreateTopMethodsToggle(Lifetime lifetime, IRiderViewSettingsProvider riderViewSettingsProvider, IIconHost iconHostBase)
    {
      var name = UIResources.Hotspots_Header;
      var toggleButton = string.Format(" {0} ", name).GetBeLabel(DotTraceCoreThemedIcons.Methods.Id.GetIcon(iconHostBase)).GetToggleButton(lifetime, name);
      riderViewSettingsProvider.ShowTopMethods.BindTwoWayRd(lifetime, toggleButton.IsChecked);
      return toggleButton;
    }
    public static BeToggleButton CreateGroupByThreadsToggle(Lifetime lifetime, IRiderViewSettingsProvider riderViewSettingsProvider, IIconHost iconHostBase)
    {
      var name = UIResources.GroupByThread_Header;
      var toggleButton = string.Format(" {0} ", name).GetBeLabel(DotTraceCoreThemedIcons.TimelineCallStacks.Id.GetIcon(iconHostBase)).GetToggleButton(lifetime, name);
      riderViewSettingsProvider.GroupByThread.BindTwoWayRd(lifetime, toggleButton.IsChecked);
      return toggleButton;
    }
  }
}
