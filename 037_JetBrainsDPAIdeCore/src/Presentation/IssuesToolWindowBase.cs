/*
 * Builds the issues tool window. It shows a sorted grid of issues, capped in size, that is fed
 * from the active issue set of the codebase filter service and filtered by the search box and
 * per-type toggle buttons. Around the grid sit a toolbar, a progress stripe, a details view and a
 * chain of notification panels. The constructor wires everything with reactive properties and
 * subscriptions scoped to a lifetime, and assigns the outermost control to Content as its last
 * step. Captured locals (activeNode, selectedNodesCount) carry the selection state between the
 * grid rows, the AI button and the details events. Derived classes supply the node factory, the
 * handled issue types, the details view, the empty-list wording and the reaction to a change of
 * the active node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DPA.Core.Actions;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Presentation;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.CodebaseFilterService;
using DPA.Core.Resources;
using DPA.Core.resources.DpaCore.ThemedIcons;
using DPA.Core.Session;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.Application.DataContext;
using JetBrains.Application.Help;
using JetBrains.Application.UI.ActionsRevised;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Icons.CommonThemedIcons;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Application.StdApplicationUI;
using JetBrains.Application.Threading;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Shell.Actions;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.DPA.Ide.Core.DpaPresentationScope;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.DPA.Ide.Core.Utlis;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  /// <summary>
  /// Abstract base for one issues window. Subclasses decide which IssueTypes appear and how an
  /// Issue becomes a GridIssueNode, and they receive OnActiveNode calls as the selection changes.
  /// The whole UI is built in the constructor and exposed through Content.
  /// </summary>
  [UsedImplicitly]
  public abstract class IssuesToolWindowBase
  {
    /// <summary>
    /// Cap on grid rows. A node is inserted only if its sorted position plus one is below this
    /// value, and after an insert the last row is removed once Count reaches it, so the grid holds
    /// at most 249 nodes. For example, a 249-row list taking a node at index 10 grows to 250 and
    /// drops its tail back to 249, while a node whose insertion point is 249 is discarded.
    /// </summary>
    private const int MaxShownCount = 250;
    /// <summary>
    /// Instance counter appended to each grid list name so that every window gets a distinct list
    /// name. The post-increment means the first instance uses suffix 0.
    /// </summary>
    private static int myIdGenerator;
    /// <summary>
    /// Default margins read by CreateMargin and, for top and bottom, by the AI button wrapper. They
    /// are public and mutable, so any change affects controls built afterwards.
    /// </summary>
    public static int LeftMargin = 4;
    public static int TopMargin = 2;
    public static int RightMargin = 4;
    public static int BottomMargin = 2;

    /// <summary>
    /// Used for the grouping-event throttle of the grid and to queue scroll-target changes from the
    /// scroll toggle buttons.
    /// </summary>
    private readonly IShellLocks myLocks;
    private readonly ILogger myLogger = Logger.GetLogger<IssuesToolWindowBase>();

    /// <summary>
    /// Wires the whole window. Data flows from ActiveIssues through the current Matchers into
    /// issuesList, and from there into the grid rows, the selection handlers and the details pane.
    /// Every subscription is tied to the lifetime argument, or to a lifetime derived from it, so
    /// ending that lifetime detaches the window.
    /// </summary>
    public IssuesToolWindowBase(Lifetime lifetime, ICodebaseFilterService codebaseFilterService,
                                IHighlightingSettingsService highlightingSettingsService, IReadyIssuesProvider issuesProvider,
                                ActionGroupHost actionHost,
                                IActionDefs actionDefs,
                                BeControlsDataRuleProvider rootDataRuleProvider,
                                ModifiedRangeStorage rangeStorage,
                                [NotNull] IShellLocks locks,
                                FilterByStackFrame filterByStackFrame, IconHostBase iconHostBase,
                                IconModel wordWrapIconModel,
                                PresentingProcessingStateProvider presentingProcessingStateProvider,
                                BuildConfigurationInfo buildConfigurationInfo, HelpSystem helpSystem,
                                IPresentationCollectorHost presentationCollectorHost, IEtwHostInstaller etwHostInstaller,
                                SqlDisableDevartWarning sqlDisableDevartWarning, IEnableInspectionsSettings enableInspectionsSettings,
                                IAspAutoDisabledSettings aspAutoDisabledSettings, IOptionsDialogViewOwner optionsUtils,
                                IdeCustomization ideCustomization, IssuesThrottlingCounts issuesThrottlingCounts,
                                IDataProvider<int> incomingIssueCount, [NotNull] IIssuePayloadFilterMatcher payloadMatcher, ISolutionStatistics statistics,
                                string toolWindowId, string issuesGridContextMenuId, string optionsPage,
                                [NotNull] IComparer<GridIssueNode> elementComparer, HelpId howToFixHelpKeyword, Optional<IDpaAiAssistant> dpaAiAssistant)
    {
      // The locks are captured by closures built later (grid throttling and scroll buttons), so a
      // null is rejected here rather than failing later inside a callback.
      myLocks = locks ?? throw new ArgumentNullException(nameof(locks));
      // Holds the displayed nodes. It stays sorted by elementComparer because inserts happen only
      // at the position returned by BinarySearch and removals do not reorder the list.
      var issuesList = new ListEvents<GridIssueNode>($"Dpa{toolWindowId}IssuesGrid_{myIdGenerator++}", false);
      var searchBox = new BeSearchBox();

      // Applying a stack-frame filter overwrites the search text with a sequence-point query. The
      // debounced searchText handler below then sees that query and resets the type toggles.
      filterByStackFrame.Applied.Change.Advise_NewNotNull(lifetime, sequencePointIds => searchBox.Text.Value = Matchers.GenerateSequencePointSearchString(sequencePointIds.New));

      // For each handled issue type, a bool controller for its toolbar toggle, seeded from the
      // enabled-inspections setting, paired with a count provider from the throttling counts. The
      // toggle value is a local view state that can differ from the setting until
      // ResetTogglesState runs.
      var typeToggles = IssueTypes.ToDictionary(issueType => issueType,
                                                issueType => new Pair<IDataController<bool>, IDataProvider<int>>(
                                                  DataProviders.Create(enableInspectionsSettings.EnabledInspections.Value[issueType]),
                                                  issuesThrottlingCounts.IssuesCountByType(issueType)));

      // Copies the settings value back into every toggle, undoing any temporary type filtering by
      // the user. It is used for sequence-point searches and by both clear actions of the
      // empty-list text.
      void ResetTogglesState()
      {
        foreach (var kvp in typeToggles)
        {
          var (type, pair) = kvp;
          pair.First.Value = enableInspectionsSettings.EnabledInspections.Value[type];
        }
      }

      // Merges the per-type toggle controllers into one provider of (type, value) tuples, so a
      // change to any toggle produces a fresh dictionary for the matcher below.
      var toggles = typeToggles.Select(kvp => kvp.Value.First.Transform(value => (type: kvp.Key, value))).Combine();
      var typeTogglesEnabled = toggles.Transform(tuples => tuples.ToDictionary(t => t.type, t => t.value));

      // The 200 ms deferral keeps rapid typing from rebuilding the matcher, and so re-subscribing
      // to ActiveIssues, on every keystroke.
      IDataProvider<string> searchText = searchBox.Text.ToDataProvider(lifetime).DeferUpdate(TimeSpan.FromMilliseconds(200));
      searchText.Subscribe(lifetime, value =>
                                     {
                                       // A sequence-point query resets the toggles so that issue
                                       // types switched off in the toolbar do not hide matches for
                                       // the selected frame.
                                       if (Matchers.IsSequencePointSearchString(value))
                                         ResetTogglesState();
                                     });

      // Recomputed whenever the debounced text or the toggle dictionary changes. payloadMatcher is
      // passed through to Matchers.Create for payload-based matching.
      IDataProvider<Matchers> matchers = searchText.CombineSafe(typeTogglesEnabled, (text, enabled) => Matchers.Create(text, enabled, payloadMatcher));
      // The handler receives a lifetime for each matcher value. The ActiveIssues subscription
      // below is scoped to it, so each subscription uses the matcher value it was created with.
      matchers.SubscribeWithLifetimeSafe(lifetime, (queryLifetime, matchers) =>
                                                   {
                                                     codebaseFilterService.ActiveIssues.AddRemove.Advise(queryLifetime, args =>
                                                                                                                        {
                                                                                                                          var issue = args.Value.Value;
                                                                                                                          // Issues of types this window does not handle are
                                                                                                                          // ignored for both add and remove.
                                                                                                                          if (!IssueTypes.Contains(issue.Type))
                                                                                                                            return;

                                                                                                                          myLogger.Trace("Advise {0}, Ack {1}, IssueId: {2}", args.Action, args.IsAcknowledging, issue.IssueId);

                                                                                                                          switch (args.Action)
                                                                                                                          {
                                                                                                                            case AddRemove.Add:
                                                                                                                              {
                                                                                                                                // Only issues accepted by the current matcher are
                                                                                                                                // inserted. Removals below are not filtered, so a
                                                                                                                                // removal for an issue that was never shown simply
                                                                                                                                // matches nothing.
                                                                                                                                if (!matchers.Match(issue))
                                                                                                                                  return;
                                                                                                                                // The property is read only for the effect of its
                                                                                                                                // getter before the node is built; the value is
                                                                                                                                // discarded.
                                                                                                                                _ = issue.StackTrace.FirstUserFrame;
                                                                                                                                var node = GetIssueNode(issue);
                                                                                                                                // BinarySearch returns either a found index or the
                                                                                                                                // bitwise complement of the insertion point. For
                                                                                                                                // example, a result of -4 becomes ~(-4) = 3, meaning
                                                                                                                                // the node is inserted before the current element 3,
                                                                                                                                // which keeps the comparer order.
                                                                                                                                var index = issuesList.BinarySearch(node, elementComparer.Compare);
                                                                                                                                if (index < 0)
                                                                                                                                {
                                                                                                                                  index = ~index;
                                                                                                                                }

                                                                                                                                // Nodes that would sort at or beyond the cap are
                                                                                                                                // dropped before insertion, so the list never grows
                                                                                                                                // past the cap even briefly.
                                                                                                                                if (index + 1 >= MaxShownCount)
                                                                                                                                  return;
                                                                                                                                
                                                                                                                                issuesList.Insert(index, node);
                                                                                                                                // An insert into a full list pushes the
                                                                                                                                // lowest-sorted node out, so the grid keeps the
                                                                                                                                // first entries in comparer order.
                                                                                                                                if (issuesList.Count >= MaxShownCount)
                                                                                                                                {
                                                                                                                                  issuesList.RemoveAt(issuesList.Count - 1);
                                                                                                                                }

                                                                                                                                break;
                                                                                                                              }

                                                                                                                            case AddRemove.Remove:
                                                                                                                              // Removes by IssueId rather than by node identity,
                                                                                                                              // so every node sharing that id is removed.
                                                                                                                              issuesList.RemoveAll(issueNode => issueNode.IssueId == issue.IssueId);
                                                                                                                              break;
                                                                                                                          }
                                                                                                                        });
                                                   });
      // Multi-select rows with row borders. Grid updates are throttled through a 100 ms grouping
      // event, and the context menu is built from the given menu id with NavigateToMethodAction as
      // its action, passed through the IDE customization's action transformer.
      var treeConfiguration = new TreeConfiguration(BeTreeSelection.Multiple, ChildOffsetSize.Small, false, BeShowBorders.Rows, contextMenu: null)
                                                                  .EnableThrottling(
                                                                    lt => myLocks.GroupingEvents[Rgc.Invariant].CreateEvent(lt, "ArtifactsToUI",
                                                                                                                            TimeSpan.FromMilliseconds(100))
                                                                  ).WithContextMenu(actionHost,
                                                     issuesGridContextMenuId, actionDefs.GetActionId<NavigateToMethodAction>(), ideCustomization.GetActionTransformer());

      // Shared selection state captured by several closures. activeNode is the most recently
      // selected row and selectedNodesCount counts the rows whose selection lifetime is still
      // open.
      GridIssueNode activeNode = null;
      var selectedNodesCount = 0;
      BeControl explainWithAiBtn = null;
      // The AI button exists only when an assistant is present. Later code checks explainWithAiBtn
      // for null to decide whether to toggle its visibility and whether to wrap the grid.
      if (dpaAiAssistant.IsNotNull)
      {
        var margin = new BeMarginItem(BeMarginType.Margin, 0);
        var zeroMargin = new BeMargin(margin, margin, margin, margin);
        explainWithAiBtn = BeControls.GetButton(Strings.AiAssistant_AskAboutIssue, lifetime, () =>
                                                                                             {
                                                                                               // The assistant is asked only when exactly one row
                                                                                               // is selected and an active node exists; the same
                                                                                               // guard is used by the details pane's ExplainWithAi
                                                                                               // signal.
                                                                                               if (activeNode == null || selectedNodesCount != 1 || dpaAiAssistant.IsNull)
                                                                                                 return;
                                                                                               dpaAiAssistant.NotNull.Ask(activeNode, rangeStorage);
                                                                                             }, BeControls.GetIcon(CommonThemedIcons.AIOptions16.Id, iconHostBase))
                                              .WithMargin(zeroMargin);
      }

      // The row factory runs once per node. It attaches selection tracking under the node's
      // lifetime and returns a single control, the row built by the node itself.
      var treeGrid = issuesList.GetBeList(lifetime, (nodeLt, element, nodeProperties) =>
                                                    {
                                                      // WhenTrue gives a lifetime that lasts while the row
                                                      // is selected. Intersecting it with the node
                                                      // lifetime makes the bracket close when the row is
                                                      // deselected or when the node leaves the list,
                                                      // whichever comes first.
                                                      nodeProperties.Selected.WhenTrue(nodeLt, selectionLifetime =>
                                                                                               {
                                                                                                 var intersect = nodeLt.Intersect(selectionLifetime);
                                                                                                 intersect.Bracket(() =>
                                                                                                                   {
                                                                                                                     // Opening a selection increments the count. The
                                                                                                                     // button is shown when the new count is 1 or 2 and
                                                                                                                     // hidden at 3 or more, and the selection statistic
                                                                                                                     // is recorded only in those first two cases. Every
                                                                                                                     // new selection becomes the active node and is
                                                                                                                     // reported to the subclass.
                                                                                                                     selectedNodesCount++;
                                                                                                                     var selectionChanged = selectedNodesCount is 1 or 2;
                                                                                                                     if (explainWithAiBtn != null)
                                                                                                                       explainWithAiBtn.Visible.Value =
                                                                                                                         selectionChanged ? ControlVisibility.Visible : ControlVisibility.Hidden;
                                                                                                                     OnActiveNode(activeNode = element);
                                                                                                                     if (selectionChanged)
                                                                                                                       statistics.SelectIssueAction(activeNode.IssueType);
                                                                                                                   }, () =>
                                                                                                                      {
                                                                                                                        // Closing a selection decrements the count and
                                                                                                                        // leaves the button visibility unchanged. The
                                                                                                                        // subclass receives null only if the row that lost
                                                                                                                        // selection is the current active node.
                                                                                                                        selectedNodesCount--;
                                                                                                                        if (activeNode == element)
                                                                                                                          OnActiveNode(null);
                                                                                                                      });
                                                                                               }
                                                      );
                                                      var row = element.GetGridRow(iconHostBase);
                                                      return new List<BeControl>
                                                             {
                                                               row
                                                             };
                                                    }, treeConfiguration);
      // Exposes data to grid actions: the range storage, an action that focuses the search box,
      // OutdateIssue as the mark-as-fixed action, and the comparer used to order selected nodes.
      treeGrid.RegisterDataRulesProvider(lifetime, rootDataRuleProvider,
                                         new IssuesGridDataRules(rangeStorage, () => searchBox.Focus.Fire(Unit.Instance),
                                                                 issuesProvider.OutdateIssue, elementComparer));
      // The clear-all callback empties the search text and resets the toggles. The type-only
      // callback passed next resets the toggles alone.
      BindEmptyText(treeGrid.EmptyText, lifetime, incomingIssueCount, matchers, presentingProcessingStateProvider.ProcessingState, () =>
                                                                                                                                    {
                                                                                                                                      searchBox.Text.Value = String.Empty;
                                                                                                                                      ResetTogglesState();
                                                                                                                                    }, ResetTogglesState, optionsUtils, optionsPage);

      // The toolbar holds, in order: refresh, a separator, the search box, the highlight toggle, a
      // label, then one toggle per handled issue type.
      BeToolbar toolbar = BeControls.GetEmptyGrid(GridOrientation.Vertical).InToolbar();
      var refreshButton = BeControls.GetButton(BeControls.GetIcon(DpaCoreThemedIcons.Refresh.Id, iconHostBase), lifetime,
                                               () => codebaseFilterService.Reanalyze(), "Reanalyze" + toolWindowId);
      refreshButton.Tooltip.Value = Strings.IssuesToolWindow_Refresh;
      var highlightToggle = BeControls.GetToggleButton(BeControls.GetIcon(DpaCoreThemedIcons.Highlighting.Id, iconHostBase), lifetime,
                                                       Strings.IssuesToolWindowBase_HighlightIssuesInCode);
      // Ties the highlight toggle to the highlighting setting held by the service.
      highlightingSettingsService.HighlightingsEnabled.BindRd(lifetime, highlightToggle.IsChecked);
      toolbar.AddItem(refreshButton);
      toolbar.AddItem(new BeSeparator(GridOrientation.Vertical));
      toolbar.AddItem(((BeControl)searchBox).WithFixedSize(BeControlSizes.GetSize(BeControlSizeType.Small, BeControlSizeType.Auto)));
      toolbar.AddItem(highlightToggle);
      toolbar.AddItem(BeCreationExtensions.GetBeLabel(Strings.IssuesToolWindow_IssueTypes).WithMargin(CreateCustomMargin(4, 0, 4, 0)));
      // Builds one toggle button per issue type, in the dictionary's enumeration order.
      foreach (var kvp in typeToggles)
      {
        var (type, pair) = kvp;
        var issueTogglesButton = BeControls.GetToggleButton(BeCreationExtensions.GetBeLabel(type.PresentName() + " ", iconHostBase.Transform(type.IconId())), lifetime);
        issueTogglesButton.Tooltip.Value = type.PresentDescription();

        // A two-way bind, so clicking the button changes the toggle controller, which in turn
        // changes the matcher dictionary.
        pair.First.BindTwoWayRd(lifetime, issueTogglesButton.IsChecked);
        toolbar.AddItem(issueTogglesButton);

        // The setting also drives Enabled and IsChecked. Turning an inspection off in settings
        // greys out the button and unchecks it, and through the two-way bind it also clears that
        // type's toggle value.
        var binding = enableInspectionsSettings.EnabledInspections.Select(lifetime, enabledInspections => enabledInspections[type]);
        binding.FlowInto(lifetime, issueTogglesButton.Enabled);
        binding.FlowInto(lifetime, issueTogglesButton.IsChecked);
      }

      // Shows the build configuration name and a how-to-fix help link in gray text. Its loading
      // indicator is bound just below.
      var progressStripe = new BeProgressStripe(
        BeControls.GetEmptyGrid()
                  .AddElements(
                    BeCreationExtensions.GetBeRichText(string.Format(Strings.IssuesToolWindow_BuildConfiguration,
                                                                     buildConfigurationInfo.Name)
                                                             .ToModelRichText()).WithMargin(CreateMargin()),
                    CreateHyperLink(Strings.IssuesToolWindow_HowToFix, lifetime,
                                    () => helpSystem.ShowProductHelp(howToFixHelpKeyword)).WithMargin(CreateMargin())
                  ).WithColor(new ThemeColorId(ColorId.GrayText)));

      // The stripe shows loading only while the processing state is Processing.
      presentingProcessingStateProvider.ProcessingState.Transform(s => s == ProcessingState.Processing).BindToRd(lifetime, progressStripe.IsLoading);

      var grid = BeControls.GetEmptyGrid(GridOrientation.Vertical);
      // When IsRider() is false, the toolbar sits inside the left side of the split, above the
      // stripe. Otherwise it is placed above the whole split control further down.
      if (!ideCustomization.IsRider())
        grid.AddElement(toolbar, BeSizingType.Measure);

      // When the AI button exists, the grid is wrapped together with it using the static top and
      // bottom margins; otherwise the bare grid is used.
      BeControl gridOrGridWithAiBtn = treeGrid;
      if (explainWithAiBtn != null)
      {
        gridOrGridWithAiBtn = new BeGridWithAiButtonWrapper(treeGrid, explainWithAiBtn, TopMargin, BottomMargin);
      }

      grid.AddElement(progressStripe, BeSizingType.Measure)
          .AddElement(gridOrGridWithAiBtn);

      var learnMoreLink = CreateHyperLink(Strings.IssuesToolWindow_LearnMore, lifetime, () => helpSystem.ShowProductHelp(BPHelpMap.IssueExplorerAndReport));

      var installEtwLink = CreateHyperLink(Strings.IssuesToolWindow_InstallEtw, lifetime, etwHostInstaller.Install);
      var runEtwLink = CreateHyperLink(Strings.IssuesToolWindow_RunEtw, lifetime, presentationCollectorHost.RunEtwHost);
      runEtwLink.ControlId.Value = "runEtwOnce";
      // The ETW install link is left out when the customization reports the action as unavailable;
      // WhereNotNull removes that null slot from the array.
      List<BeHyperLink> links = new(new[] {learnMoreLink, ideCustomization.IsInstallETWActionAvailable() ? installEtwLink : null, runEtwLink}.WhereNotNull());

      // Initial details state: the assistant flag mirrors the presence of the assistant, word wrap
      // is off, and the view scrolls to the issue section.
      BeIssueDetails details = CreateBeIssueDetails(iconHostBase.Transform(CommonThemedIcons.AIOptions16.Id));
      details.IsAssistantAvailable.Value = dpaAiAssistant.IsNotNull;
      details.WordWrap.Value = false;
      details.ScrollTo.Value = IssueDetailsScrollTo.Issue;

      // Opens help for the active node's issue type and records the statistic. It does nothing
      // when no node has been selected yet.
      details.IssueHelpLinkNavigate.Advise(lifetime, () =>
                                                     {
                                                       if (activeNode == null)
                                                         return;
                                                       statistics.ShowIssueHelpAction(activeNode.IssueType);
                                                       helpSystem.ShowProductHelp(activeNode.IssueType.HelpKeyword());
                                                     });
      // Records a statistic only. Any navigation itself happens elsewhere.
      details.StacktraceLinkNavigated.Advise(lifetime, () =>
                                                      {
                                                        if (activeNode == null)
                                                          return;
                                                        statistics.NavigateFromStacktraceAction(activeNode.IssueType);
                                                      });

      // Uses the same guard as the grid's AI button, so multi-selection or a missing assistant
      // makes the signal a no-op.
      details.ExplainWithAi.Advise(lifetime, () =>
                                             {
                                               if (activeNode == null || selectedNodesCount != 1 || dpaAiAssistant.IsNull)
                                                 return;
                                               dpaAiAssistant.NotNull.Ask(activeNode, rangeStorage);
                                             });

      // Grid on one side, with the subclass's details view on the other.
      var splitControl = BeControls.GetSplitControl(grid, GetDetailsView(lifetime, iconHostBase, wordWrapIconModel, ideCustomization));
      BeControl result = ideCustomization.IsRider()
                     ? BeControls.GetEmptyGrid(GridOrientation.Vertical).AddElement(toolbar, BeSizingType.Measure).AddElement(splitControl)
                     : splitControl;

      // Notification panels nest: each wraps the previous one. The innermost wraps the main UI and
      // is visible while the collector host is not running, showing the help, ETW install and ETW
      // run links.
      var disconnectedPanel = new BeNotificationPanel(DpaSolutionScope.DpaHost.IsNotActiveText(), new List<BeButton>(), links, result);
      presentationCollectorHost.HostIsRunning.Select(lifetime, "EtwHostIsNotRunning", isRunning => !isRunning).FlowInto(lifetime, disconnectedPanel.IsPanelVisible);

      BeNotificationPanel arm64Panel = disconnectedPanel;
      // The architecture warning panel is added only on Windows running on Arm64; elsewhere this
      // variable is just the disconnected panel.
      if (RuntimeInformation.OSArchitecture == Architecture.Arm64 && RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
      {
        arm64Panel = new BeNotificationPanel(Strings.IssuesToolWindowBase_ArmWarning, new List<BeButton>(), new List<BeHyperLink>(), arm64Panel);
      }

      // A SQL-related warning wraps the chain so far. Its visibility follows
      // sqlDisableDevartWarning.ShowWarning, and its link opens a fixed external page.
      var devartWarningPanel = new BeNotificationPanel(Strings.IssuesToolWindowBase_DevartWarning, new List<BeButton>(), new List<BeHyperLink>
                                                                                                              {
                                                                                                                CreateHyperLink(Strings.IssuesToolWindow_LearnMore, lifetime, () => OpensUriEx.Open(new Uri("https://issues.example/issue/RIDER-89688"))),
                                                                                                              }, arm64Panel);
      sqlDisableDevartWarning.ShowWarning.Bind(lifetime, devartWarningPanel.IsPanelVisible);
      
      // Shown while the controller-action duration inspection is auto-disabled. The button
      // re-enables it by setting the flag to false, and the link opens the options page with id
      // DpaAspOptionsPageId.
      var aspNetActionInspectionPanel = new BeNotificationPanel(
        string.Format(Strings.IssuesToolWindowBase_AutoDisabledInspectionWarning, IssueType.AspControllerActionDuration.PresentName()), new List<BeButton>
        {
          CreateButton(Strings.IssuesToolWindowBase_EnableInspection, lifetime, () => aspAutoDisabledSettings.SetIsAutoDisabledAspControllerActionDurationInspection(false))
        }, new List<BeHyperLink>
        {
          CreateHyperLink(Strings.IssuesToolWindowBase_Asp_AutodisableOptions, lifetime, () => optionsUtils.Show(new OptionsDialogParameters {Page = "DpaAspOptionsPageId"}))
        }, devartWarningPanel);
      aspAutoDisabledSettings.IsAutoDisabledAspControllerActionDurationInspection.FlowInto(lifetime, aspNetActionInspectionPanel.IsPanelVisible);
      
      // Same pattern for the handler duration inspection, wrapping the previous panel.
      var aspNetHandlerInspectionPanel = new BeNotificationPanel(
        string.Format(Strings.IssuesToolWindowBase_AutoDisabledInspectionWarning, IssueType.AspHandlerDuration.PresentName()), new List<BeButton>
        {
          CreateButton(Strings.IssuesToolWindowBase_EnableInspection, lifetime, () => aspAutoDisabledSettings.SetIsAutoDisabledAspHandlerDurationInspection(false))
        }, new List<BeHyperLink>
        {
          CreateHyperLink(Strings.IssuesToolWindowBase_Asp_AutodisableOptions, lifetime, () => optionsUtils.Show(new OptionsDialogParameters {Page = "DpaAspOptionsPageId"}))
        }, aspNetActionInspectionPanel);
      aspAutoDisabledSettings.IsAutoDisabledAspHandlerDurationInspection.FlowInto(lifetime, aspNetHandlerInspectionPanel.IsPanelVisible);
      
      // Same pattern for the view-component duration inspection. This panel is the outermost one
      // and becomes Content.
      var aspNetViewComponentInspectionPanel = new BeNotificationPanel(
        string.Format(Strings.IssuesToolWindowBase_AutoDisabledInspectionWarning, IssueType.AspViewComponentDuration.PresentName()), new List<BeButton>
        {
          CreateButton(Strings.IssuesToolWindowBase_EnableInspection, lifetime, () => aspAutoDisabledSettings.SetIsAutoDisabledAspViewComponentDurationInspection(false))
        }, new List<BeHyperLink>
        {
          CreateHyperLink(Strings.IssuesToolWindowBase_Asp_AutodisableOptions, lifetime, () => optionsUtils.Show(new OptionsDialogParameters {Page = "DpaAspOptionsPageId"}))
        }, aspNetHandlerInspectionPanel);
      aspAutoDisabledSettings.IsAutoDisabledAspViewComponentDurationInspection.FlowInto(lifetime, aspNetViewComponentInspectionPanel.IsPanelVisible);
      
      Content = aspNetViewComponentInspectionPanel;
    }

    /// <summary>
    /// Called for each added issue that passes the type and matcher checks; the returned node is
    /// inserted into the sorted list.
    /// </summary>
    protected abstract GridIssueNode GetIssueNode(Issue issue);

    /// <summary>
    /// Set once, at the end of the constructor, to the outermost notification panel.
    /// </summary>
    public BeControl Content { get; private set; }


    /// <summary>
    /// Chooses the grid's empty-state message from three inputs, in priority order. While
    /// processing it shows a waiting text. With zero incoming issues it shows NoIssuesText and a
    /// settings link. When both the type and stack-frame matchers are set it offers to clear the
    /// type filters. Otherwise it offers to clear all filters and states the incoming count.
    /// </summary>
    private void BindEmptyText(IViewableProperty<BeEmptyText> emptyTextProperty, Lifetime lifetime, IDataProvider<int> incomingIssuesCount, IDataProvider<Matchers> matchersProvider, IDataProvider<ProcessingState> processingState,
                               Action clearAllFilters,
                               Action clearTypeFilters, IOptionsDialogViewOwner optionsUtils, string optionsPage)
    {
      incomingIssuesCount.Combine(matchersProvider, processingState, (incoming, matchers, state) => new {incoming, matchers, state}).Transform(value =>
                                                                                                                                             {
                                                                                                                                               // Processing wins over every other case, even when
                                                                                                                                               // issues are already counted.
                                                                                                                                               if (value.state == ProcessingState.Processing)
                                                                                                                                               {
                                                                                                                                                 return new BeEmptyText(Strings.IssuesToolWindow_WaitingForIssues.ToModelRichText());
                                                                                                                                               }

                                                                                                                                               // No issues arrived at all, so filters are not the
                                                                                                                                               // cause; the click action opens the options page
                                                                                                                                               // given by optionsPage.
                                                                                                                                               if (value.incoming == 0)
                                                                                                                                               {
                                                                                                                                                 var onSettings = new BeUserAction();
                                                                                                                                                 onSettings.Click.Advise(lifetime, () => { optionsUtils.Show(new OptionsDialogParameters() {Page = optionsPage}); });
                                                                                                                                                 var richTextSetting = new RichTextModel(new List<RichStringModel>
                                                                                                                                                                                         {
                                                                                                                                                                                           new RichStringModel(Strings.IssuesToolWindow_ToDetectIssues), new RichStringModel(Strings.IssuesToolWindow_Settings, fontStyle: FontStyle.Underlined)
                                                                                                                                                                                         }
                                                                                                                                                 );
                                                                                                                                                 return new BeEmptyText(NoIssuesText.ToModelRichText(), richTextSetting, null, new List<BeUserAction>
                                                                                                                                                                                                                                     {
                                                                                                                                                                                                                                       onSettings
                                                                                                                                                                                                                                     });
                                                                                                                                               }

                                                                                                                                               // Both matcher parts present means a frame search
                                                                                                                                               // plus type filtering; only the type filters are
                                                                                                                                               // offered for clearing, which keeps the frame search
                                                                                                                                               // text.
                                                                                                                                               if (value.matchers.IssueTypeMatcher != null && value.matchers.StackFrameMatcher != null)
                                                                                                                                               {
                                                                                                                                                 var clearTypeFiltersAction = new BeUserAction();
                                                                                                                                                 clearTypeFiltersAction.Click.Advise(lifetime, clearTypeFilters);
                                                                                                                                                 return new BeEmptyText(Strings.IssuesToolWindow_NoIssuesFound.ToModelRichText(), Strings.IssuesToolWindow_ClearFilterToViewIssues.ToModelRichText(), null, new List<BeUserAction>
                                                                                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                                                                                          clearTypeFiltersAction
                                                                                                                                                                                                                                                                                                                        });
                                                                                                                                               }

                                                                                                                                               // Remaining case: issues arrived but none pass the
                                                                                                                                               // filters. For example, with 5 incoming issues the
                                                                                                                                               // hint carries the plural word chosen by
                                                                                                                                               // Strings.Choice for 5, and clicking clears both the
                                                                                                                                               // text and the toggles.
                                                                                                                                               var onClearFilters = new BeUserAction();
                                                                                                                                               onClearFilters.Click.Advise(lifetime, clearAllFilters);
                                                                                                                                               return new BeEmptyText(Strings.IssuesToolWindow_NoIssuesFound.ToModelRichText(),
                                                                                                                                                                      string.Format(Strings.IssuesToolWindow_ClearFilterToViewNIssues,
                                                                                                                                                                                    Strings.Choice(Strings.Issue_Plural, value.incoming)).ToModelRichText(), null, new List<BeUserAction>
                                                                                                                                                                                                                                                                             {
                                                                                                                                                                                                                                                                               onClearFilters
                                                                                                                                                                                                                                                                             });
                                                                                                                                             }
                                  )
                                  .BindToRd(lifetime, emptyTextProperty);
    }

    /// <summary>
    /// Margin arguments are in left, top, right, bottom order, each applied as a plain margin item.
    /// </summary>
    protected static BeMargin CreateCustomMargin(int left, int top, int right, int bottom) => new(new BeMarginItem(BeMarginType.Margin, left),
      new BeMarginItem(BeMarginType.Margin, top),
      new BeMarginItem(BeMarginType.Margin, right),
      new BeMarginItem(BeMarginType.Margin, bottom)
    );

    /// <summary>
    /// Uses the static defaults, 4, 2, 4, 2 unless they are changed.
    /// </summary>
    public static BeMargin CreateMargin()
    {
      return CreateCustomMargin(LeftMargin, TopMargin, RightMargin, BottomMargin);
    }

    private static BeButton CreateButton(string text, in Lifetime lifetime, Action action) =>
      BeControls.GetButton(text, lifetime, action);

    /// <summary>
    /// The click handler is tied to the given lifetime; the link itself is returned unattached.
    /// </summary>
    private static BeHyperLink CreateHyperLink(string text, in Lifetime lifetime, Action action)
    {
      var hyperlink = new BeHyperLink(text);
      hyperlink.Click.Advise(lifetime, action);
      return hyperlink;
    }

    /// <summary>
    /// The toggle mirrors and edits the given word-wrap property through BindRd.
    /// </summary>
    protected BeToggleButton GetWordWrapButton(Lifetime lifetime, IconModel wordWrapIcon, IViewableProperty<bool> wordWrapProperty)
    {
      var button = BeControls.GetToggleButton(wordWrapIcon, lifetime, JetBrains.ReSharper.Feature.Services.Resources.Strings.ChangeWrappingOfWordsActionText);
      wordWrapProperty.BindRd(lifetime, button.IsChecked);
      return button;
    }

    /// <summary>
    /// Builds one of a group of scroll-target toggles. Checking a button queues an assignment of
    /// its value under myLocks, while unchecking does nothing. The checked state flows back from
    /// the property, so only the button whose value equals the current target shows as checked,
    /// like a radio group.
    /// </summary>
    protected BeToggleButton GetScrollToButton(Lifetime lifetime, IViewableProperty<IssueDetailsScrollTo> scrollToProperty, IconModel iconModel, string tooltip,
                                               IssueDetailsScrollTo propertyValue)
    {
      var button = BeControls.GetToggleButton(iconModel, lifetime, tooltip, string.Empty, isChecked =>
                                                                                           {
                                                                                             if (!isChecked)
                                                                                               return;
                                                                                             myLocks.Queue(lifetime, nameof(GetScrollToEndButton), () => { scrollToProperty.Value = propertyValue; });
                                                                                           });

      // Keeps the check mark in sync when another button or code changes the scroll target.
      scrollToProperty.FlowInto(lifetime, button.IsChecked, to => to == propertyValue);
      return button;
    }

    /// <summary>
    /// Targets End with the scroll-down icon.
    /// </summary>
    protected BeToggleButton GetScrollToEndButton(Lifetime lifetime, IconHostBase iconHostBase, IViewableProperty<IssueDetailsScrollTo> scrollToProperty)
    {
      return GetScrollToButton(lifetime, scrollToProperty, BeControls.GetIcon(DpaCoreThemedIcons.ScrollDown.Id, iconHostBase), Strings.DetailsView_ScrollToEnd,
                               IssueDetailsScrollTo.End);
    }

    /// <summary>
    /// Targets StackTrace with the scroll-middle icon.
    /// </summary>
    protected BeToggleButton GetScrollToStacktraceButton(Lifetime lifetime, IconHostBase iconHostBase, IViewableProperty<IssueDetailsScrollTo> scrollToProperty)
    {
      return GetScrollToButton(lifetime, scrollToProperty, BeControls.GetIcon(DpaCoreThemedIcons.ScrollMiddle.Id, iconHostBase), Strings.DetailsView_ScrollToStacktrace,
                               IssueDetailsScrollTo.StackTrace);
    }

    /// <summary>
    /// Targets Issue, which is also the initial value set on the details control.
    /// </summary>
    protected BeToggleButton GetScrollToInfoButton(Lifetime lifetime, IconHostBase iconHostBase, IViewableProperty<IssueDetailsScrollTo> scrollToProperty)
    {
      return GetScrollToButton(lifetime, scrollToProperty, BeControls.GetIcon(DpaCoreThemedIcons.ScrollUp.Id, iconHostBase), Strings.DetailsView_ScrollToInfo, IssueDetailsScrollTo.Issue);
    }
    /// <summary>
    /// Targets Other with a tooltip supplied by the caller; it reuses the scroll-middle icon.
    /// </summary>
    protected BeToggleButton GetScrollToCustomInfoButton(Lifetime lifetime, IconHostBase iconHostBase, IViewableProperty<IssueDetailsScrollTo> scrollToProperty, string tooltip)
    {
      return GetScrollToButton(lifetime, scrollToProperty, BeControls.GetIcon(DpaCoreThemedIcons.ScrollMiddle.Id, iconHostBase), tooltip, IssueDetailsScrollTo.Other);
    }

    /// <summary>
    /// Fires the given signal on click; the string is passed along with the button to
    /// BeControls.GetButton.
    /// </summary>
    protected BeButton GetPreviousOccurenceButton(Lifetime lifetime, IconHostBase iconHostBase, IdeCustomization ideCustomization, SimpleSignal stacktracePrevious) =>
      BeControls.GetButton(BeControls.GetIcon(CommonThemedIcons.Previous.Id, iconHostBase), lifetime, stacktracePrevious.Fire, "StacktracePrevious");

    /// <summary>
    /// Mirror of the previous-occurrence button, firing the next signal.
    /// </summary>
    protected BeButton GetNextOccurenceButton(Lifetime lifetime, IconHostBase iconHostBase, IdeCustomization ideCustomization, SimpleSignal stacktraceNext) =>
      BeControls.GetButton(BeControls.GetIcon(CommonThemedIcons.Next.Id, iconHostBase), lifetime, stacktraceNext.Fire, "StacktraceNext");

    /// <summary>
    /// Provides the control placed beside the grid in the split control.
    /// </summary>
    protected abstract BeControl GetDetailsView(Lifetime lifetime, IconHostBase iconHostBase, IconModel wordWrapIconModel, IdeCustomization ideCustomization);

    /// <summary>
    /// Receives each newly selected node, and null when the active row loses its selection.
    /// </summary>
    protected abstract void OnActiveNode([CanBeNull] GridIssueNode node);

    /// <summary>
    /// Main text of the empty state when no issues have arrived at all.
    /// </summary>
    protected abstract string NoIssuesText { get; }

    /// <summary>
    /// Issue types this window accepts. It drives the type toggles, the add and remove filtering,
    /// and the matcher dictionary.
    /// </summary>
    protected abstract IssueType[] IssueTypes { get; }

    /// <summary>
    /// Builds the details control. The constructor then sets its assistant, word-wrap and scroll
    /// state and subscribes to its signals.
    /// </summary>
    protected abstract BeIssueDetails CreateBeIssueDetails(IconModel explainWithAiIcon);

    /// <summary>
    /// Supplies data-context values to actions invoked on the grid, based on the currently selected
    /// nodes.
    /// </summary>
    private class IssuesGridDataRules : BeTreeGridDataRuleProvider<GridIssueNode>
    {
      private readonly ModifiedRangeStorage myRangeStorage;
      private readonly Action myRequestFocusInSearch;
      private readonly Action<IssueId> myMarkAsFixed;
      private readonly IComparer<GridIssueNode> myElementComparer;

      public IssuesGridDataRules(ModifiedRangeStorage rangeStorage, Action requestFocusInSearch, Action<IssueId> markAsFixed, IComparer<GridIssueNode> elementComparer)
      {
        myRangeStorage = rangeStorage;
        myRequestFocusInSearch = requestFocusInSearch;
        myMarkAsFixed = markAsFixed;
        myElementComparer = elementComparer;
      }

      /// <summary>
      /// Always yields the three constant rules. MultipleIssueNodes is added for one or more
      /// selected nodes and SingleIssueNode only for exactly one. For example, two selected nodes
      /// give four rules, and an empty selection gives just the constants.
      /// </summary>
      public override IEnumerable<IDataRule> GetDataRules(IEnumerable<GridIssueNode> nodes)
      {
        yield return DefaultDataRules.CreateDataRule(DpaDataConstants.ModifiedRangeStorage, myRangeStorage);
        yield return DefaultDataRules.CreateDataRule(DpaDataConstants.RequestFocusInSearch, myRequestFocusInSearch);
        yield return DefaultDataRules.CreateDataRule(DpaDataConstants.MarkAsFixed, myMarkAsFixed);

        // Materialized once so the count checks and indexing do not enumerate the incoming
        // sequence more than once.
        var selectedNodes = nodes.ToList();
        if (selectedNodes.Count >= 1)
        {
          // Nodes are ordered by the grid comparer rather than by selection order, so actions see
          // them in display order.
          yield return DefaultDataRules.CreateDataRule(DpaDataConstants.MultipleIssueNodes, selectedNodes.OrderBy(c => c, myElementComparer));
        }

        if (selectedNodes.Count == 1)
        {
          yield return DefaultDataRules.CreateDataRule(DpaDataConstants.SingleIssueNode, selectedNodes[0]);
        }
      }
    }
  }
}
