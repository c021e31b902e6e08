/*
 * Builds the Rider frontend filter toolbar for a dotTrace snapshot by overriding the view-model
 * factory methods of FiltersPanelBuilder so that they return BeControl models. The constructor
 * sets its fields, then casts the object returned by the base Build() to BeControl and stores it
 * in Data. Each filter button binds its displayed value to reactive providers for the panel's
 * Lifetime. On click, a button either resets its filter, when the click carries no anchor id, or
 * opens a modal JetPopupMenu anchored to that frontend component and filled from the filter model.
 * The toolbar keeps its filter controls in step with an ObservableCollection placed after a
 * clear-all button and a separator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.Controls.JetPopupMenu;
using JetBrains.Application.UI.Controls.JetPopupMenu.Detail;
using JetBrains.Application.UI.Icons.CommonThemedIcons;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.Application.UI.WindowManagement;
using JetBrains.Application.UI.WindowsOnWpf;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Timeline.Framework.Interface.Theming;
using JetBrains.Common.UI.WPF.Controls;
using JetBrains.Common.UI.WPF.Theming;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Memoization;
using JetBrains.Common.Util.Remoting;
using JetBrains.Common.Util.Units;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.DotTrace.DataStructures;
using JetBrains.DotTrace.DataStructures.CallTree;
using JetBrains.DotTrace.DataStructures.Filters;
using JetBrains.DotTrace.DataStructures.MacroContexts;
using JetBrains.DotTrace.DataStructures.Other;
using JetBrains.DotTrace.DataStructures.resources.DotTraceCore.ThemedIcons;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.Features;
using JetBrains.DotTrace.Features.Filtration;
using JetBrains.DotTrace.Features.Filtration.InstantiatedFilters;
using JetBrains.DotTrace.Features.Metadata;
using JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.Filters;
using JetBrains.DotTrace.Features.SnapshotSelector;
using JetBrains.DotTrace.Features.SnapshotSelector.Selectors.DalAdapters;
using JetBrains.DotTrace.Ide.Rider.Helpers;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.Services;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.Icons;
using JetBrains.UI.RichText;
using JetBrains.Util;
using JetBrains.Util.NetFX.Media.Colors;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features
{
    /// <summary>
    /// Snapshot component that turns the shared filter models into Rider frontend controls; the
    /// built toolbar is exposed through Data.
    /// </summary>
    [SnapshotComponent(Instantiation.DemandAnyThreadExclusiveUnsafe)]
    public class RiderDotTraceFiltersPanel : FiltersPanelBuilder
    {
        /// <summary>
        /// Size passed to FixedSizeViewport.CreateFilter for every enum filter popup, together with
        /// the warning entry from CreateEtcItem.
        /// </summary>
        private const int POPUP_VIEWPORT_SIZE = 200;
        /// <summary>
        /// Icon placed on popup entries whose value is currently selected; null is used for the
        /// others.
        /// </summary>
        private readonly IconId myCheckMarkIcon = DotTraceCoreThemedIcons.Checked.Id;
        private readonly ClearFiltersModelBuilder myClearFiltersModelBuilder;
        private readonly IconHostBase myIconHost;
        private readonly JetPopupMenus myJetPopupMenus;

        /// <summary>
        /// The base gets the current value of the lifetime container, and a null selected-range
        /// provider cast to IDataProvider&lt;SelectedRangeType&gt;.
        /// </summary>
        public RiderDotTraceFiltersPanel(
            IDataContainer<IRemotablePair<DataPipeLifetime>> lifetimeContainer,
            ClearFiltersModelBuilder clearFiltersModelBuilder,
            IDataContainer<InstantiatedFilters> instantiatedFilters,
            IconHostBase iconHost,
            IMethodPrinter methodPrinter, ICacheProviderContainer<IAccessor<IMetadataReaderMerged>> metadataReaderAccessor,
            JetPopupMenus jetPopupMenus,
            IAnalysisSubjectContainer descriptorContainer,
            IDataContainer<FilterPresentationMode> threadFilterMode)
            : base(
                lifetimeContainer.Data.Value, methodPrinter, metadataReaderAccessor, descriptorContainer.AnalysisSubjectGroup,
                threadFilterMode, (IDataProvider<SelectedRangeType>)null, instantiatedFilters.Data)
        {
            myClearFiltersModelBuilder = clearFiltersModelBuilder;
            myIconHost = iconHost;
            myJetPopupMenus = jetPopupMenus;
            // The fields are assigned first, so any override reached through Build() already sees
            // the icon host, popup service and clear-filters builder.
            Data = (BeControl)Build();
        }

        /// <summary>
        /// Returns no control at all when there is no subjects model or it is empty. Otherwise the
        /// applied text is "All" with applied=false while the default subject is chosen, and the
        /// header text with applied=true for any other choice.
        /// </summary>
        protected override object BuildAnalysisSubjectsViewModel(AnalysisSubjectsModel analysisSubjectsModel)
        {
            if (analysisSubjectsModel == null || analysisSubjectsModel.IsEmpty)
            {
                return null;
            }
            var solution = Shell.Instance.GetComponent<SolutionsManager>().Solution;
            var filterButton =
                new EnumFilterButton(UIResources.Filters_EventsHeader, solution.GetRdProjectId(), true);
            CombineEx.Combine(analysisSubjectsModel.HeaderProvider,
                analysisSubjectsModel.IsDefaultAnalysisSubject)
                .Transform((text, isDefault) => isDefault ? new AppliedValue(UIResources.Filters_All_Value, false, true) : new AppliedValue(text, true, true))
                .BindToRd(Lifetime, filterButton.AppliedValue);
            {
                filterButton.Tooltip.Value = analysisSubjectsModel.Tooltip;
                filterButton.OnClick.AdviseNotNull(Lifetime,
                    onClickArgs =>
                    {
                        // A click without an anchor id clears the subject selection; the popup can
                        // only be positioned against an anchored component.
                        if (onClickArgs.ComponentAnchorId == null)
                        {
                            analysisSubjectsModel.Clear();
                            return;
                        }
                        myJetPopupMenus.ShowModal(JetPopupMenu.ShowWhen.IntentLostOrOrdinaryKeyPressed, (menuLifetime, menu) =>
                        {
                            menu.PopupWindowContextSource = new PopupWindowContextSource(_ => new RiderFrontendComponentPopupWindowContext(onClickArgs.ComponentAnchorId));
                            // Keys are FilterItem instances, which DescribeItem and ItemClicked
                            // cast back.
                            menu.ItemKeys.AddRange(analysisSubjectsModel.Items);
                            menu.DescribeItem.Advise(menuLifetime, e =>
                            {
                                var item = (FilterItem) e.Key;
                                // Current values are read through sinks tied to the menu lifetime,
                                // so their subscriptions end when the popup closes.
                                var isSelected = SinkEx.ToSink(item.IsSelected, menuLifetime);
                                var nameModel = item.NameModel.Name.ToFilterPresentationModel(null);
                                var payloadValue = SinkEx.ToSink(item.NameModel.FormattedPayload, menuLifetime);
                                // Subject entries pass no percentage, so RichPayload shows only
                                // the payload text.
                                ToPopupItem(e, isSelected.Value, nameModel, payloadValue.Value, null);
                            });
                            menu.ItemClicked.Advise(menuLifetime, e => ((FilterItem) e).Select());
                        });
                    });
            }

            return filterButton;
        }

        /// <summary>
        /// The toolbar starts with the clear-all button and a separator, then mirrors
        /// panelItemViewModels; only Add and Remove changes are handled.
        /// </summary>
        protected override object BuildPanelViewModel(ObservableCollection<object> panelItemViewModels)
        {
            var toolbar = BeControls.GetEmptyGrid(GridOrientation.Horizontal)
                .InToolbar("");
            {
                toolbar.AddItem(BuildClearAllViewModel());
                toolbar.AddItem(BuildSeparator());

                // Toolbar position of collection index 0, equal to the number of fixed leading
                // items. If the empty grid starts with nothing, this is 2, so collection index 3
                // maps to toolbar slot 5.
                int zeroIndex = toolbar.ItemsCount();
                panelItemViewModels.CollectionChanged += (sender, args) =>
                    {
                        switch (args.Action)
                        {
                            case NotifyCollectionChangedAction.Add:
                            {
                                // Two items added at NewStartingIndex 3 go to toolbar slots 5 and
                                // 6, in order.
                                int index = zeroIndex + args.NewStartingIndex;
                                int idx = 0;
                                foreach (BeControl control in args.NewItems)
                                {
                                    toolbar.InsertItem(index + idx++, control);
                                }
                                break;
                            }
                            case NotifyCollectionChangedAction.Remove:
                            {
                                // Removals use the same offset from the collection index to the
                                // toolbar slot.
                                int index = zeroIndex + args.OldStartingIndex;
                                int idx = 0;
                                foreach (object old in args.OldItems)
                                {
                                    // ReSharper disable once UnusedVariable
                                    var control = (BeControl)old;
                                    toolbar.RemoveItem(index + idx++);
                                }
                                break;
                            }
                            default:
                                // Replace, Move and Reset are not supported and raise
                                // ArgumentOutOfRangeException.
                                throw new ArgumentOutOfRangeException(args.Action.ToString());
                        }
                    };
            }
            // The items already present are appended after the fixed ones, so they sit at
            // zeroIndex plus their collection index, the layout the handler above relies on.
            toolbar.AddItems(panelItemViewModels.Select(o => (BeControl)o));
            return toolbar.WithLineBorder(BeShowBorders.Bottom);
        }

        /// <summary>
        /// Two-state filter shown as On or Off. The applied flag follows IsSelected, and the third
        /// AppliedValue argument follows IsEnabled.
        /// </summary>
        protected override object BuildToggleFilterViewModel(ToggleFilterInfo model)
        {
            var solution = Shell.Instance.GetComponent<SolutionsManager>().Solution;
            var filterButton = 
                new EnumFilterButton(model.NameModel.Name, solution.GetRdProjectId(), true);
            CombineEx.Combine(model.IsSelected, model.IsEnabled)
                .Transform((isSelected, isEnabled) =>
                {
                    if (!isSelected)
                        return new AppliedValue(UIResources.Filters_Off_Value, false, isEnabled);
                    return new AppliedValue(UIResources.Filters_On_Value, true, isEnabled);
                }
                )
                .BindToRd(Lifetime, filterButton.AppliedValue);
            {
                filterButton.Tooltip.Value = model.NameModel.Tooltip;
                filterButton.OnClick.AdviseNotNull(Lifetime, onClickArgs =>
                {
                    if (onClickArgs.ComponentAnchorId == null)
                    {
                        // A click without an anchor switches the filter off.
                        model.Select(false);
                        return;
                    }

                    myJetPopupMenus.ShowModal(JetPopupMenu.ShowWhen.IntentLostOrOrdinaryKeyPressed, (menuLifetime, menu) =>
                    {
                        menu.PopupWindowContextSource = new PopupWindowContextSource(_ => new RiderFrontendComponentPopupWindowContext(onClickArgs.ComponentAnchorId));

                        // Keys false and true produce the Off and On entries, in that order.
                        menu.ItemKeys.AddRange(new[] {false, true});
                        menu.DescribeItem.Advise(menuLifetime, e =>
                        {
                            var itemKey = (bool) e.Key;
                            // An entry is checked when its key equals the model's current
                            // IsSelected value.
                            var isSelected = model.IsSelected.Transform(selected => selected == itemKey).ToSink(menuLifetime);
                            var nameModel = (itemKey ? UIResources.Filters_On_Value : UIResources.Filters_Off_Value).ToFilterPresentationModel(null);
                            ToPopupItem(e, isSelected.Value, nameModel, "", null);
                        });
                        menu.ItemClicked.Advise(menuLifetime, e => model.Select((bool)e));
                    });
                });
            }
            return filterButton;
        }

        /// <summary>
        /// The button is enabled only while NumberOfAppliedFilters is above zero. A click runs
        /// whatever action the provider currently holds and does nothing when that action is null.
        /// </summary>
        private FilterButton BuildClearAllViewModel()
        {
            var button = new FilterButton(true);
            // Icon is resolved through the icon host, which turns the themed icon id into a
            // frontend icon.
            button.Icon.Value = myIconHost.Transform(DotTraceCoreThemedIcons.ClearFilters.Id);
            button.Text.Value = UIResources.Filters_Reset_ButtonText;
            button.Tooltip.Value = UIResources.Filters_Reset_ButtonTooltip;
            var clearActionSink = myClearFiltersModelBuilder.ClearAllActionProvider.ToSink(Lifetime);
            button.OnClick.Advise(Lifetime, _ =>
            {
                clearActionSink.Value?.Invoke();
            });
            button.ControlId.Value = "ClearAllFiltersButton";
            myClearFiltersModelBuilder.NumberOfAppliedFilters
                .Transform(i => i > 0)
                .BindToRd(Lifetime, button.Enabled);
            return button;
        }

        public BeControl Data { get; }
        
        /// <summary>
        /// Shared builder for enum-like filters. It shows a summary of the selected keys and opens
        /// a capped popup listing every ordered key, with an "All" entry at the top.
        /// </summary>
        private BeControl CreateEnumFilterViewModel<TKey, TPayload>(
            EnumFilterPanelModel<TKey, TPayload> model, 
            [CanBeNull] string initialTextForClearItem = null,
            PopulateMenu<TKey, TPayload> overridePopulatePopupMenu = null)
            where TPayload : struct, ICallTreePayload<TPayload>
        {
            var solution = Shell.Instance.GetComponent<SolutionsManager>().Solution;
            var filterButton = 
                new EnumFilterButton(model.Header.Text, solution.GetRdProjectId(), true);

            // Empty selection gives a null provider, which later becomes the "All" text. More than
            // one key gives a count text, for example 3 selected keys shown with the header's
            // plural text. Exactly one key uses the model's presenter for that key.
            IDataProvider<FilterPresentationModel> SetupPresentationModel(IReadOnlyCollection<TKey> collection)
            {
                if (collection.IsEmpty())
                    return DataProviders.Null<FilterPresentationModel>();
                if (collection.Count > 1)
                    return FilterPresentationModel.TextWithTooltip( string.Format(UIResources.Filters_Enum_MultipleSelected, collection.Count, model.Header.PluralText), null).AsDataProvider();
                return model.FilteredValuePresenter(collection.First());
            }

            // The provider of providers is flattened so the button follows both selection changes
            // and updates to the single key's presentation.
            model.SelectedKeys.Provider
                .TransformSafe(SetupPresentationModel)
                .Flatten(true)
                .Transform(m =>
                {
                    if (m != null)
                        return new AppliedValue(m.Text, true, true);
                    // A null presentation, meaning nothing is selected, shows
                    // initialTextForClearItem when given, otherwise the "All" text, with
                    // applied=false.
                    return new AppliedValue(initialTextForClearItem ?? UIResources.Filters_All_Value, false, true);
                })
                .BindToRd(Lifetime, filterButton.AppliedValue);

            {
                filterButton.Tooltip.Value = model.Header.Tooltip;
                filterButton.OnClick.AdviseNotNull(Lifetime, onClickArgs =>
                {
                    if (onClickArgs.ComponentAnchorId == null)
                    {
                        // A click without an anchor clears every selected key.
                        model.SelectedKeys.Clear();
                        return;
                    }

                    myJetPopupMenus.ShowModal(JetPopupMenu.ShowWhen.IntentLostOrOrdinaryKeyPressed, (menuLifetime, menu) =>
                    {
                        // The viewport filter is registered on the menu's items container for the
                        // menu lifetime only, with the warning entry supplied for overflow.
                        var popupViewport = FixedSizeViewport.CreateFilter(menuLifetime, POPUP_VIEWPORT_SIZE, CreateEtcItem());
                        menu.Document.NotNull("menu.Document").ItemsContainer.Filters.Add(menuLifetime, popupViewport);
                        
                        menu.PopupWindowContextSource = new PopupWindowContextSource(_ => new RiderFrontendComponentPopupWindowContext(onClickArgs.ComponentAnchorId));
                        // Assigning to the captured parameter means the default PopulatePopupMenu
                        // is stored on the first opening and reused by later ones.
                        overridePopulatePopupMenu ??= PopulatePopupMenu;
                        overridePopulatePopupMenu(menuLifetime, menu, model);
                    });
                });
            }
            return filterButton;
        }

        /// <summary>
        /// Signature for code that fills an enum filter popup from its model within the menu
        /// lifetime.
        /// </summary>
        private delegate void PopulateMenu<TKey, TPayload>(Lifetime lifetime, JetPopupMenu menu,
            EnumFilterPanelModel<TKey, TPayload> model) where TPayload : struct, ICallTreePayload<TPayload>;

        /// <summary>
        /// Sentinel keys recognised by reference in the popup handlers; ourSeparatorTag turns an
        /// entry into a separator.
        /// </summary>
        private static readonly object ourSeparatorTag = new object();
        /// <summary>
        /// Key of the bold warning entry from CreateEtcItem; PopulatePopupMenu ignores both
        /// describing and clicking it.
        /// </summary>
        private static readonly object ourEtcItemKey = new object();

        /// <summary>
        /// Popup entry for "All &lt;plural&gt;". Its selected state is captured once when the menu
        /// is filled, and Clear resets the selection.
        /// </summary>
        private class NoneValueModel
        {
            public string Text { get; }
            public bool IsSelected { get; }
            public Action Clear { get; }

            public NoneValueModel(string text, bool isSelected, Action clear)
            {
                Text = text;
                IsSelected = isSelected;
                Clear = clear;
            }
        }

        /// <summary>
        /// Does nothing if the ordered keys are not yet available. Otherwise it adds the "All"
        /// entry first, then every key in order. Descriptions are chosen by key kind: separator
        /// tag, warning entry, which already has its descriptor, "All" entry, or else a TKey
        /// rendered through the model.
        /// </summary>
        private void PopulatePopupMenu<TKey, TPayload>(Lifetime menuLifetime, JetPopupMenu menu,
            EnumFilterPanelModel<TKey, TPayload> model)
            where TPayload : struct, ICallTreePayload<TPayload>
        {
            var keys = model.OrderedKeys.ToSink(menuLifetime);
            if (keys.Value == null) return;
            // The "All" entry is checked exactly when no key is selected.
            menu.ItemKeys.Add(new NoneValueModel(string.Format(UIResources.Filters_AllX, model.Header.PluralText), model.SelectedKeys.Count == 0, model.SelectedKeys.Clear));
            menu.ItemKeys.AddRange(keys.Value);
            menu.DescribeItem.Advise(menuLifetime, e =>
            {
                if (ReferenceEquals(e.Key, ourSeparatorTag))
                {
                    e.Descriptor.Style = MenuItemStyle.Separator;
                    return;
                }
                if (ReferenceEquals(e.Key, ourEtcItemKey))
                {
                    return;
                }
                if (e.Key is NoneValueModel noneValueModel)
                {
                    e.Descriptor.Icon = noneValueModel.IsSelected ? myCheckMarkIcon : null;
                    e.Descriptor.Text = noneValueModel.Text;
                    e.Descriptor.Style = MenuItemStyle.CheckableGroup;
                    return;
                }
                var key = (TKey) e.Key;
                ToPopupItem(model, key, menuLifetime, e);
            });
            menu.ItemClicked.Advise(menuLifetime, e =>
            {
                // Clicking the warning entry changes nothing.
                if (e == ourEtcItemKey) return;
                if (e is NoneValueModel noneValueModel)
                {
                    noneValueModel.Clear();
                    return;
                }
                var key = (TKey) e;
                // Selecting a key goes through the key's item model, using SelectOne.
                model.ItemModelGenerator(key).SelectOne();
            });
        }

        /// <summary>
        /// Builds the pre-described warning entry, in bold text with a warning icon and the
        /// too-many-items message, keyed by ourEtcItemKey.
        /// </summary>
        private JetPopupMenuItem CreateEtcItem()
        {
            var descriptor = new MenuItemDescriptor(ourEtcItemKey)
            {
                Text = new RichText(UIResources.Filters_Popup_TooManyItems, new TextStyle(JetFontStyles.Bold)),
                Icon = CommonThemedIcons.Warning.Id,
                Style = MenuItemStyle.BoldText|MenuItemStyle.StickyFloatingWindow
            };
            return new JetPopupMenuItem(ourEtcItemKey, descriptor);
        }

        /// <summary>
        /// Resolves the key's item model and reads the current name, formatted payload and
        /// percentage through sinks tied to the menu lifetime.
        /// </summary>
        private void ToPopupItem<TKey, TPayload>(EnumFilterPanelModel<TKey, TPayload> model, TKey key,
            Lifetime menuLifetime, DescribeItemEventArgs e) where TPayload : struct, ICallTreePayload<TPayload>
        {
            var keyModel = model.ItemModelGenerator(key);
            var presentationModel = keyModel.PresentationModel;
            var nameModel = presentationModel.Name.ToSink(menuLifetime);
            var payloadValue = presentationModel.FormattedPayload.ToSink(menuLifetime);
            var percentsValue = presentationModel.Percent.ToSink(menuLifetime);
            ToPopupItem(e, keyModel.IsSelected, nameModel.Value, payloadValue.Value, percentsValue.Value);
        }

        /// <summary>
        /// A null name yields empty text. Entries with a payload use the checkable-group style;
        /// those without one use no style.
        /// </summary>
        private void ToPopupItem(DescribeItemEventArgs e, bool isSelected, FilterPresentationModel nameModel,
            string payloadValue, Percents? percentsValue)
        {
            e.Descriptor.Icon = isSelected ? myCheckMarkIcon : null;
            e.Descriptor.Text = nameModel?.ToRichText() ?? "";
            e.Descriptor.ShortcutText = RichPayload(payloadValue, percentsValue);
            e.Descriptor.Style = (payloadValue != null) ? MenuItemStyle.CheckableGroup : MenuItemStyle.None;
        }
        
        /// <summary>
        /// Builds right-side text for an entry: two leading spaces when a percentage exists, the
        /// payload in the payload colour, then the percentage padded to 8 characters in bold. That
        /// percentage text is coloured by its value and followed by "%", and any non-empty result
        /// gets three trailing spaces.
        /// </summary>
        private static RichText RichPayload(string payloadValue, Percents? percents)
        {
            // Color.Empty is only a placeholder for the case without percentages, where the colour
            // is never used.
            var percentsColor = percents != null ? ColorsConverter.ToDualColor(percents.GetValueOrDefault()).LightColor.ToGDIColor() : Color.Empty;
            var result = new RichText();
            if (percents != null)
            {
                result.Append(string.Empty.PadLeft(2));
            }
            if (payloadValue != null)
            {
                result.Append(payloadValue, TextStyle.FromForeColor(TimelineThemeColor.PayloadForeground.LightColor.ToJetRgbaColor()));
            }
            if (percents != null)
            {
                // Right-aligns the percentage: a 4-character value gains 4 leading spaces, so the
                // numbers line up across entries.
                result.Append(percents.ToString().PadLeft(8),
                            new TextStyle(JetFontStyles.Bold, percentsColor.ToJetRgbaColor())).
                       Append("%");
            }
            if (!result.IsEmpty)
            {
                result.Append(string.Empty.PadRight(3));
            }
            return result;
        }

        /// <summary>
        /// int.MaxValue means this count never limits an enum filter to a top subset; the popup
        /// viewport is what bounds the list.
        /// </summary>
        protected override int EnumFilterTopElementsCount(ExpanderKey filterExpanderKey)
        {
            return int.MaxValue;
        }

        protected override object BuildEnumFilterViewModel<TKey, TPayload>(ExpanderKey expanderKey,
            EnumFilterPanelModel<TKey, TPayload> model)
        {
            return CreateEnumFilterViewModel(model);
        }
        
        /// <summary>
        /// The call tree filter has no popup. Any click clears it, and while applied it shows the
        /// model's content text.
        /// </summary>
        protected override object BuildCallTreeFilterViewModel(ButtonWithIconModel model)
        {
            var solution = Shell.Instance.GetComponent<SolutionsManager>().Solution;
            var filterButton = new EnumFilterButton(ExpanderKeyCustomization.Header(ExpanderKeys.CallTree), solution.GetRdProjectId(), false);
            {
                CombineEx.Combine(model.IsApplied, model.Content, (isApplied, text) =>
                {                    
                    if (isApplied)
                        return new AppliedValue(text?.ToString() ?? "", true, true);
                    // When not applied, the button shows "All" with both AppliedValue flags set to
                    // false.
                    return new AppliedValue(UIResources.Filters_All_Value, false, false);
                })
                    .BindToRd(Lifetime, filterButton.AppliedValue);
                
                // The tooltip follows the model's tooltip as plain text.
                model.Tooltip.TransformSafe(t => t.ToString())
                    .BindToRd(Lifetime, filterButton.Tooltip);
            
                filterButton.OnClick.Advise(Lifetime, _ => model.Clear()); 
            }
            return filterButton;
        }

        protected override object BuildSeparator()
        {
            return new BeSeparator(GridOrientation.Horizontal);
        }

        /// <summary>
        /// Yes/no filters reuse the enum filter button with bool keys.
        /// </summary>
        protected override object BuildYesNoFilterViewModel<TPayload>(EnumFilterPanelModel<bool, TPayload> model)
        {
            return CreateEnumFilterViewModel(model);
        }
    }
}
