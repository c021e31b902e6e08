/*
 * Defines two settings pages built from simple option controls. The inspections page has three
 * inspection checkboxes. The performance hotspot checkbox is enabled only while the kernel
 * provider setting is on, and its tooltip explains why when the setting is off. The monitoring
 * page offers a start-mode radio group and a tool-window auto-open option. On Windows it also
 * shows the kernel provider checkbox, with a warning that appears when the provider is off. Both
 * pages add a solution-layer notice only when they are built with a solution.
 */
using DPA.Core.Settings;
using DPA.Monitoring.Resources;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Application.UI.Options.OptionsDialog.SimpleOptions.ViewModel;
using JetBrains.DPA.Ide.Rider.Monitoring.Settings;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DPA.Ide.Rider.Monitoring.Options
{
   /// <summary>
   /// Registers the page under PageId, and its title is looked up from the Strings resource by
   /// name.
   /// </summary>
   [OptionsPage(PageId, "MonitoringInspections", null,
      NameResourceType = typeof(Strings), NameResourceName = "MonitoringOptionPageTitle")]
   public class MonitoringInspectionsOptionsPage : BeSimpleOptionsPage
   {
      public const string PageId = "MonitoringInspectionsPageId";

      public MonitoringInspectionsOptionsPage(
         Lifetime lifetime, OptionsPageContext optionsPageContext, OptionsSettingsSmartContext optionsSettingsSmartContext,
         JetBrains.IDE.UI.IIconHost iconHost, HelpSystem helpSystem,
         ISolution? solution = null, bool wrapInScrollablePanel = false) : 
         base(lifetime, optionsPageContext, optionsSettingsSmartContext, wrapInScrollablePanel)
      {
         // The notice appears only in a solution context, and its last argument is the negation of
         // IsRider.
         if (solution != null)
            AddSolutionLayerIsDefaultNotification(lifetime, iconHost, helpSystem, !optionsPageContext.IsRider);

         AddHeader(Strings.OptionsPage_Inspections);

         var enabledPerformanceHotspotCheckbox = AddBoolOption(MonitoringSettings.IsEnabledPerformanceHotspotInspectionExpr, Strings.OptionsPage_PerformanceHotspot);
         // A live property of the kernel provider setting; both flows below follow its changes.
         var onlyWithGApropertyValue = optionsSettingsSmartContext.GetValueProperty(Lifetime, MonitoringSettings.IsEnabledKernelProviderExpr);

         // Example: while the kernel provider is on, the tooltip is empty; when it is switched
         // off, the tooltip shows the disabled explanation.
         onlyWithGApropertyValue.FlowIntoRd(lifetime, enabledPerformanceHotspotCheckbox.Tooltip,
            enabled => enabled ? "" : Strings.OptionsPage_PerformanceHotspot_DisabledTooltip);
         // The hotspot checkbox is greyed out whenever the kernel provider setting is false.
         onlyWithGApropertyValue.FlowIntoRd(lifetime, enabledPerformanceHotspotCheckbox.Enabled);

         AddBoolOption(MonitoringSettings.IsEnabledUiFreezeInspectionExpr, Strings.OptionsPage_UiFreeze);
         AddBoolOption(MonitoringSettings.IsEnabledGcPressureInspectionExpr, Strings.OptionsPage_GcPressure);
      }
   }

   [OptionsPage(PageId, "Monitoring", null, NameResourceType = typeof(Strings), NameResourceName = "MonitoringOptionPageTitle")]
   public class MonitoringOptionsPage : BeSimpleOptionsPage
   {
      public const string PageId = "MonitoringOptionsPageId";

      public MonitoringOptionsPage(
         Lifetime lifetime, OptionsPageContext optionsPageContext, OptionsSettingsSmartContext optionsSettingsSmartContext,
         JetBrains.IDE.UI.IIconHost iconHost, HelpSystem helpSystem,
         ISolution? solution = null, bool wrapInScrollablePanel = false) :
         base(lifetime, optionsPageContext, optionsSettingsSmartContext, wrapInScrollablePanel)
      {
         if (solution != null)
            AddSolutionLayerIsDefaultNotification(lifetime, iconHost, helpSystem, !optionsPageContext.IsRider);

         // The three radio points map to Disabled, StartWithoutDebugging and Active, labelled
         // always off, only during debug and always on.
         AddRadioOption(MonitoringSettings.StartModeExpr, Strings.OptionsPage_MonitoringMode,
         new RadioOptionPoint(MonitoringStartMode.Disabled, Strings.OptionsPage_StartMode_AlwaysOff),
         new RadioOptionPoint(MonitoringStartMode.StartWithoutDebugging, Strings.OptionsPage_StartMode_OnlyDuringDebug),
         new RadioOptionPoint(MonitoringStartMode.Active, Strings.OptionsPage_StartMode_AlwaysOn));

         AddHeader(Strings.OptionsPage_Behavior);

         AddBoolOption(MonitoringSettings.ToolwindowAutoOpenExpr, Strings.Settings_MonitoringAutoOpenDescription);

         // The providers section and its warning are added only when running under Windows.
         if (JetBrains.Util.PlatformUtil.IsRunningUnderWindows)
         {
            AddHeader(Strings.OptionsPage_Providers);

            // A grid holding an info icon and a wrapped warning label, both drawn in the
            // notification colour, with the label given a small bottom margin.
            var additionalLink = BeControls.GetGrid().AddElement(BeControls.GetBeIcon(JetBrains.Application.UI.Icons.CommonThemedIcons.CommonThemedIcons.Info.Id, iconHost).WithMargin(BeMargins.CheckBoxMargin).InGrid(GridOrientation.Vertical, BeSizingType.Fit, BeMarginType.Default), sizingType: BeSizingType.Fit, alignment: BeAlignment.Start).AddElement(BeControls.GetAutoGrid(
               GridOrientation.Vertical,
               JetBrains.IDE.UI.Extensions.BeCreationExtensions.GetBeLabel(Strings.OptionsPage_WindowsKernelProviderWarning, null, true)).WithColor(
               Colors.NotificationColor, lifetime)
               .WithMargin(BeMargins.Create(0, 0, 0, 5)),
               sizingType: BeSizingType.Share, alignment: BeAlignment.Start).WithColor(Colors.NotificationColor, lifetime);
            AddControl(additionalLink);
            // Starts hidden; the flow below then sets the real visibility from the checkbox value.
            additionalLink.Visible.Value = ControlVisibility.Hidden;

            var kernelProviderOption = AddBoolOption(JetBrains.DPA.Ide.Rider.Monitoring.Settings.MonitoringSettings.IsEnabledKernelProviderExpr, Strings.OptionsPage_WindowsKernelProvider);

            // The warning is visible only when the value is exactly false. A value of true, or
            // null, keeps it hidden.
            kernelProviderOption.Property.FlowInto(lifetime, additionalLink.Visible,
               enabled => enabled != false ? ControlVisibility.Hidden : ControlVisibility.Visible);
         }
      }
   }
}
