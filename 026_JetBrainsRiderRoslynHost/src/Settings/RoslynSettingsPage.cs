/*
 * Builds the Roslyn analyzers options page from three parts: a general section of on/off settings,
 * a per-solution note linking to the code inspection page, and a tree of the analyzer diagnostics
 * and refactoring providers reported by the Roslyn facade. Each listed item gets a Severity model
 * that is read from and written back to RoslynSettingsService, which wraps the same settings
 * context as the checkboxes. Selecting an item fills the shared description text. Without a
 * solution the page stops after a warning, so the tree is never built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Rider.Roslyn.Host.Resources;
using JetBrains.ReSharper.Feature.Services;
using JetBrains.ReSharper.Feature.Services.Resources;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Roslyn.Host.Core.Severity;
using JetBrains.Roslyn.Host.Enums;
using JetBrains.Roslyn.Host.Facade;
using JetBrains.Roslyn.Host.Integration.Settings;
using JetBrains.Roslyn.Host.Models;
using JetBrains.Rider.Backend.Env;
using JetBrains.UI.RichText;
using JetBrains.Util;
using JetBrains.Util.dataStructures;

namespace JetBrains.Rider.Roslyn.Host.Settings
{
    [OptionsPage(PID, "Roslyn Analyzers", typeof(FeaturesEnvironmentOptionsThemedIcons.CodeInspections), NameResourceType = typeof(Strings), NameResourceName = "RoslynAnalyzersOptionPageTitle")]
    [ZoneMarker(typeof(IProjectModelZone), typeof(IRiderModelZone), typeof(IRiderFeatureZone), typeof(IRdFrameworkZone), typeof(PsiFeaturesImplZone))]
    [UsedImplicitly]
    public sealed class RoslynSettingsPage : BeSimpleOptionsPage
    {
        /// <summary>
        /// Page id passed to the OptionsPage attribute.
        /// </summary>
        private const string PID = "RoslynSettings";
        public RoslynSettingsPage(Lifetime lifetime, OptionsPageContext optionsPageContext,
            OptionsSettingsSmartContext optionsSettingsSmartContext, SettingsViewModel settingsViewModel, ISolution solution = null)
            : base(lifetime, optionsPageContext, optionsSettingsSmartContext)
        {
            // Wraps the same smart context as the bool options, so severity edits are stored
            // through it as well.
            var settingsService = new RoslynSettingsService(optionsSettingsSmartContext);
            AddHeader(Strings.RoslynSettingsPage_GeneralSettings);
            using (Indent())
            {
                AddBoolOption((RoslynSettings key) => key.RoslynEnabled, Strings.EnableRoslynAnalyzersAndSourceGenerators_Text);
                AddBoolOption((RoslynSettings key) => key.UseRoslynInSwea, Strings.IncludeRoslynAnalyzersInSolutionWide_Text);

                AddBoolOption((RoslynSettings key) => key.IsRoslynCompletionPreferred, Strings.IsRoslynCodeCompletionPreferred_Text);

                // The early return ends the constructor with only the general section, which keeps
                // the code below, including solution.GetComponent, from running with a null
                // solution.
                if (solution == null)
                {
                    AddRichText(new RichText(Strings.RoslynSettingsPage_NoSolutionWarning));
                    return;
                }
                else
                {
                    var message = Strings.RoslynSettingsPage_PerProjectInfoText.GetBeLabel();
                    var message2 = Strings.RoslynSettingsPage_PerProjectInfoText2.GetBeLabel();
                    // The link selects the inspection settings page in the open options dialog;
                    // when OptionsDialog has no value, the null-conditional call does nothing.
                    var innerSettingsLink = BeControls.GetLinkButton(Strings.RoslynSettingsPage_InspectionSettingsPage, lifetime, () =>
                            settingsViewModel.OptionsDialog.Maybe.ValueOrDefault?.SelectPage("CodeInspectionSettingsId"),
                        "", tooltip: null, context: null);
                    // Two columns, auto-sized and remaining width: the first message takes a row
                    // of its own, then the second message and the link share the next row.
                    var linkSpanGrid = BeControls.GetSpanGrid("auto,*", BeMarginType.Small)
                        .AddColumnElementToNewRow(message, size: BeSizingType.Auto)
                        .AddColumnElementsToNewRow(message2, innerSettingsLink);
                    AddControl(linkSpanGrid);
                }

            }
            AddHeader(Strings.RoslynSettingsPage_AnalyzerSeverity);
            using (Indent())
                AddText(Strings.RoslynSettingsPage_AnalyzerSeverityDesc);

            AddSpacer();

            var roslynFacade = solution.GetComponent<IRoslynFacade>();
            var roslynSettingsTreeModel = InitRoslynSettingsTreeModel(lifetime, roslynFacade, settingsService);
            AddControl(roslynSettingsTreeModel, rowUseRemainingSpace: true);
        }

        /// <summary>
        /// Creates one tree model shared by analyzers and refactorings: both facades push their
        /// items into model.Inspections, and selecting either kind rewrites the same
        /// DescriptionText, so the last selection wins.
        /// </summary>
        private RoslynSettingsTreeModel InitRoslynSettingsTreeModel(Lifetime lifetime, IRoslynFacade facade, RoslynSettingsService settingsService)
        {
            var model = new RoslynSettingsTreeModel
            {
                DescriptionText = { Value = Strings.RoslynSettingsPage_SelectAnalyzerToViewItsDescription }
            };
            // Holds the descriptor info last selected in the tree; ViewDiagnosticDescriptors sets
            // it, and the handler below turns it into description text.
            var selectedDiagnosticDescriptorProperty =
                new Property<RoslynSeverityItemInfo<RdDiagnosticDescriptor>>("RoslynSettingsPage.SelectedAnalyzer");
            // ViewSeverityItems calls back with a lifetime and a set of items; everything built
            // from that set is tied to lt, not to the page lifetime.
            facade.ScopeFacade<IRoslynSeverityItemsFacade<RdDiagnosticDescriptor>>(f =>
                f.ViewSeverityItems(lifetime, (lt, set) =>
                    ViewDiagnosticDescriptors(lt, set, settingsService, model, selectedDiagnosticDescriptorProperty)));

            // Advise_NewNotNull skips null values. Project names are sorted, then joined so each
            // later one starts a new line after a space, e.g. B and A give A\n B. Carriage returns
            // are stripped from the formatted text.
            selectedDiagnosticDescriptorProperty.Change.Advise_NewNotNull(lifetime, args =>
            {
                var diagnosticDescriptorInfo = args.New;
                var diagnosticDescriptor= diagnosticDescriptorInfo.Item;
                var diagnosticDescription = diagnosticDescriptor.Description.IsNullOrEmpty()
                    ? Strings.RoslynSettingsPage_NoDescriptionProvided
                    : diagnosticDescriptor.Description;
                var names = diagnosticDescriptorInfo.ProjectNames.OrderBy();
                model.DescriptionText.Value = string.Format(Strings.RoslynSettingsPage_SelectedAnalyzerDesc,
                    diagnosticDescription, diagnosticDescriptorInfo.AnalyzerReference,
                    names.Join("\n ")).Replace("\r","");
            });

            var selectedRefactoringProperty =
                new Property<RoslynSeverityItemInfo<RdRefactoringProvider>>("RoslynSettingsPage.SelectedRefactoring");
            facade.ScopeFacade<IRoslynSeverityItemsFacade<RdRefactoringProvider>>(f =>
                f.ViewSeverityItems(lifetime, (lt, set) =>
                    ViewRefactoringProviders(lt, set, settingsService, model, selectedRefactoringProperty)));

            // Same pattern as for analyzers, but with the refactoring format string, which takes
            // no description; project names are sorted before joining.
            selectedRefactoringProperty.Change.Advise_NewNotNull(lifetime, args =>
            {
                var refactoringProviderInfo = args.New;
                var names = refactoringProviderInfo.ProjectNames.OrderBy();
                model.DescriptionText.Value = string.Format(Strings.RoslynSettingsPage_SelectedRefactoringDesc,
                    refactoringProviderInfo.AnalyzerReference, names.Join("]\n ")).Replace("\r","");
            });

            return model;
        }

        /// <summary>
        /// Adds one settings entry per descriptor, except those with IsEnc set, each bound to its
        /// stored severity and to the selection property.
        /// </summary>
        private void ViewDiagnosticDescriptors(Lifetime lifetime, IEnumerable<RoslynSeverityItemInfo<RdDiagnosticDescriptor>> diagnosticDescriptorsInfos,
            RoslynSettingsService settingsService, RoslynSettingsTreeModel model,
            Property<RoslynSeverityItemInfo<RdDiagnosticDescriptor>> selectedProperty)
        {
            foreach (var info in diagnosticDescriptorsInfos)
            {
                var diagnostic = info.Item;
                if (diagnostic.IsEnc)
                    continue;
                
                var severity = MakeAnalyzersSeverity(lifetime, diagnostic.DiagnosticDescriptorId, settingsService);
                var inspection = new RoslynInspectionInSettings(diagnostic.Title, diagnostic.Category, severity);
                // Only a change to true writes the property; deselecting leaves the previous
                // selection and its description in place.
                inspection.IsSelected.Change.Advise(lifetime, selected =>
                {
                    if (selected)
                        selectedProperty.Value = info;
                });

                // Added under lt, so the entry is tied to the lifetime of the set that produced
                // it.
                model.Inspections.Add(lifetime, inspection);
            }
        }

        /// <summary>
        /// The control value is the stored enum shifted up by one, matching the option values from
        /// ToSeverityElement; the handler shifts back down before saving. E.g. a stored severity
        /// with value 2 shows as 3, and choosing 4 saves value 3.
        /// </summary>
        private static Severity MakeAnalyzersSeverity(Lifetime lifetime, string diagnosticId, RoslynSettingsService settingsService)
        {
            var customSeverity = settingsService.GetCustomSeverity(diagnosticId);
            var model = new Severity(ourSeverityOptions, true) { Value = { Value = (int)customSeverity + 1 } };
            model.Value.Advise(lifetime, i => settingsService.SetCustomSeverity(diagnosticId, (RoslynCustomSeverity)(i - 1)));
            return model;
        }

        private void ViewRefactoringProviders(Lifetime lifetime, IEnumerable<RoslynSeverityItemInfo<RdRefactoringProvider>> refactoringProvidersInfos,
            RoslynSettingsService settingsService, RoslynSettingsTreeModel model,
            Property<RoslynSeverityItemInfo<RdRefactoringProvider>> selectedProperty)
        {
            foreach (var info in refactoringProvidersInfos)
            {
                var provider = info.Item;
                var severity = MakeRefactoringSeverity(lifetime, provider.RefactoringClass, settingsService);
                // All refactoring providers are grouped under the fixed category "Context
                // Actions".
                var inspection = new RoslynInspectionInSettings(provider.Text, "Context Actions", severity);
                inspection.IsSelected.Change.Advise(lifetime, selected =>
                {
                    if (selected)
                        selectedProperty.Value = info;
                });

                model.Inspections.Add(lifetime, inspection);
            }
        }

        /// <summary>
        /// Refactorings have no severity list, only on/off: 1 means enabled and 0 disabled, and any
        /// value other than 1 is saved as disabled.
        /// </summary>
        private static Severity MakeRefactoringSeverity(Lifetime lifetime, string refactoringClass, RoslynSettingsService settingsService)
        {
            var isEnabled = settingsService.IsRefactoringEnabled(refactoringClass);
            var model = new Severity(new List<SeverityElement>(), false) { Value = { Value = isEnabled ? 1 : 0 } };
            model.Value.Advise(lifetime, i => settingsService.SetRefactoringEnabled(refactoringClass, i == 1));
            return model;
        }

        /// <summary>
        /// Built once from RoslynSeverityOptions.Values and shared by every analyzer Severity
        /// model.
        /// </summary>
        private static readonly List<SeverityElement> ourSeverityOptions = RoslynSeverityOptions.Values
            .Select(ToSeverityElement).ToList();

        /// <summary>
        /// Copies the alpha, red, green and blue channels of a WPF color into an RdColor, in that
        /// order.
        /// </summary>
        private static RdColor ToRdColor(Color color)
        {
            return new RdColor(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Each option's value is its severity plus one, the same offset MakeAnalyzersSeverity
        /// applies; its label is Display and its color is converted by ToRdColor.
        /// </summary>
        private static SeverityElement ToSeverityElement(RoslynSeverityOption option)
        {
            var severity = option.Severity;
            return new SeverityElement(new EnumWithValue((int)severity + 1, option.Display), ToRdColor(option.Color));
        }
    }
}
