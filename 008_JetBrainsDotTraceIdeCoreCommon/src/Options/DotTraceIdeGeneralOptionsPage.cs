/*
 * Builds the dotTrace "General" options page: a cross-platform viewer switch shown only on
 * Windows, auto-cleanup by age and by size, and a snapshot storage folder. The spinner and folder
 * values are edited through UI-side copies made by GetUiProperty, and each copy is recorded in
 * myBoundProperties. OnOk validates every recorded copy before writing any of them back to its
 * settings property. The constructor ends by handing the finished page to
 * DotTraceIdeSpecificGeneralOptions, so an IDE-specific subclass can add its own controls after
 * the common ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Help;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.Util.Resources;
using JetBrains.Common.Util.Units;
using JetBrains.DataFlow;
using JetBrains.DotTrace.DataStructures.resources.DotTraceCore.ThemedIcons;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.DotTrace.DataStructures.Settings;
using JetBrains.DotTrace.Features.ShellComponents.BothSides.Settings;
using JetBrains.DotTrace.Ide.Core.Common.Resources;
using JetBrains.IDE.Resources;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.PathActions;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.RichText;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.Options
{
  [OptionsPage(PageId, "General", typeof(DotTraceCoreThemedIcons.DotTrace16), Sequence = 0.0, ParentId = "dotTrace",
    HelpKeyword = HelpId.dotTracePreferences, NameResourceType = typeof(JetBrains.DotTrace.Ide.Core.Common.Resources.Strings),
    NameResourceName = "GeneralOptionPageTitle")]
  public class DotTraceIdeGeneralOptionsPage : BeSimpleOptionsPage
  {
    /// <summary>
    /// Lets OnOk treat bound properties of different generic types alike, for validating and
    /// copying UI values back to settings.
    /// </summary>
    private interface IBoundProperties
    {
      void Reset();
      void Apply();
      bool Validate();
    }
    /// <summary>
    /// Holds one entry per settings property. BoundProperties compares entries by the identity of
    /// that property, so binding the same property a second time is rejected.
    /// </summary>
    private readonly HashSet<IBoundProperties> myBoundProperties = new HashSet<IBoundProperties>();
    public const string PageId = "DotTraceVsGeneral";

    public DotTraceIdeGeneralOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext,
      OptionsSettingsSmartContext optionsSettingsSmartContext, IDotTraceSnapshotsSettingsProvider settingsProvider,
      ICommonFileDialogs commonFileDialogs, IconHostBase iconHostBase, DotTraceIdeSpecificGeneralOptions ideSpecific,
      bool wrapInScrollablePanel = false) : base(lifetime, optionsPageContext, optionsSettingsSmartContext,
      wrapInScrollablePanel)
    {
      // The viewer choice and its explanatory comment are added only on Windows; on other
      // platforms neither appears on the page.
      if(PlatformUtil.IsRunningUnderWindows)
      {
        AddBoolOption((DotTraceOptions key) => key.UseCrossPlatformViewer, UIResources.UseCrossPlatformViewer);
        AddCommentText(UIResources.UseCrossPlatformViewerComment);
      }

      AddHeader(UIResources.Options_TemporaryStorage_Header);
      // The spinner edits this UI copy, so the days threshold changes only when OnOk applies it.
      var cleanupByDateThreshold = GetUiProperty(settingsProvider.CleanupByDateThreshold);
      var cleanupByDateLabel = BeCreationExtensions.GetBeLabel(UIResources.DaysSingularPluralForm);
      var cleanupByDateGrid = BeControls.GetAutoGrid(
        GridOrientation.Horizontal,
        BeCreationExtensions.GetBeSpinner(cleanupByDateThreshold, lifetime, 0, 9999, 1),
        cleanupByDateLabel
      );

      // Keeps the days spinner and its label enabled only while auto-cleanup by date is on, for as
      // long as the page lifetime lasts.
      settingsProvider.IsAutoCleanupByDateEnabled.FlowIntoRd(lifetime, cleanupByDateGrid.Enabled);

      // The checkbox is given the settings property itself rather than a copy from GetUiProperty,
      // so it takes no part in OnOk's validate-then-apply pass.
      var cleanupByDateCheckBoxGrid = BeControls.GetAutoGrid(
        GridOrientation.Horizontal,
        BeToggleControlsExtensions.GetBeCheckBox(settingsProvider.IsAutoCleanupByDateEnabled, lifetime, UIResources.AutoCleanupByDateCheckBoxText, true),
        cleanupByDateGrid
      );

      AddKeyword(UIResources.Options_AutoDelete_Header);
      AddControl(cleanupByDateCheckBoxGrid);

      var cleanupBySizeThreshold = GetUiProperty(settingsProvider.CleanupBySizeThreshold);
      var cleanupBySizeLabel = BeCreationExtensions.GetBeLabel(JetBrains.Common.Util.Resources.Strings.SizeUnits_Labels_GB);
      var cleanupBySizeGrid = BeControls.GetAutoGrid(
        GridOrientation.Horizontal,
        BeCreationExtensions.GetBeSpinner(cleanupBySizeThreshold, lifetime, 0, 9999, 1),
        cleanupBySizeLabel
      );

      // Same pairing as the date cleanup: the gigabyte spinner is enabled only while size-based
      // cleanup is on.
      settingsProvider.IsAutoCleanupBySizeEnabled.FlowIntoRd(lifetime, cleanupBySizeGrid.Enabled);
      var cleanupBySizeCheckBoxGrid = BeControls.GetAutoGrid(GridOrientation.Horizontal,
          BeToggleControlsExtensions.GetBeCheckBox(settingsProvider.IsAutoCleanupBySizeEnabled, lifetime, UIResources.AutoCleanupBySizeCheckBoxText, true), cleanupBySizeGrid);
      AddControl(cleanupBySizeCheckBoxGrid);
      {
        var inputVarPath = settingsProvider.SnapshotsStoragePath;
        // The value read at construction is passed as both of the two initial path arguments
        // below.
        var initialStoragePath = inputVarPath.Value;

        // The UI copy holds the full path as a string and turns it back into a FileSystemPath with
        // Parse when validated or applied.
        AddFolderChooserOption(
          GetUiProperty(inputVarPath, (FileSystemPath file) => file.FullPath, name => FileSystemPath.Parse(name)), initialStoragePath,
          initialStoragePath, iconHostBase, commonFileDialogs,
          null, UIResources.Options_StorageLocation_Label,
          new[]
          {
            (BeSimplePathValidationRules.OnlyExists, ValidationStates.Error),
            (BeSimplePathValidationRules.NotEmpty, ValidationStates.Error)
          },
          (FileSystemPath path) =>
          {
            // Checks the parent folder rather than the chosen path itself. For "/data/snapshots",
            // "/data" must exist and be writable.
            if (!path.Parent.ExistsDirectory)
              return (JetBrains.IDE.Resources.Strings.PathDoesnTExist_Text, ValidationStates.Error);
            if(!DirectoryUtil.HasWritePermissionOnDir(path.Parent.FullPath))
              return (string.Format(UIResources.Options_StorageLocation_PathIsNotWriteable, path.Parent.FullPath), ValidationStates.Error);
            // An empty message together with Correct marks the path as accepted.
            return ("", ValidationStates.Correct);
          });
      }

      ideSpecific.Append(this);
    }

    /// <summary>
    /// Identity conversions in both directions, for settings whose UI value has the same type.
    /// </summary>
    private IProperty<T> GetUiProperty<T>(IProperty<T> settingsProperty) => GetUiProperty(settingsProperty, t => t, t => t);

    private IProperty<TOut> GetUiProperty<TIn, TOut>(IProperty<TIn> settingsProperty, Func<TIn, TOut> convert, Func<TOut, TIn> convertBack)
    {
      var boundProperties = new BoundProperties<TIn, TOut>(settingsProperty, convert, convertBack);
      // Add returns false when this settings property already has an entry, so a second binding of
      // it fails while the page is being built.
      if (!myBoundProperties.Add(boundProperties))
        throw new InvalidOperationException($"The property {settingsProperty.Id} has been bound to UI before");

      return boundProperties.UiProperty;
    }

    private class BoundProperties<TIn, TOut> : IBoundProperties
    {
      private readonly IProperty<TIn> mySettingsProperty;
      private readonly Func<TIn, TOut> myConvert;
      private readonly Func<TOut, TIn> myConvertBack;
      private readonly Property<TOut> myUiProperty;

      public BoundProperties([NotNull] IProperty<TIn> settingsProperty, [NotNull] Func<TIn, TOut> convert, [NotNull] Func<TOut, TIn> convertBack)
      {
        mySettingsProperty = settingsProperty ?? throw new ArgumentNullException(nameof(settingsProperty));
        myConvert = convert ?? throw new ArgumentNullException(nameof(convert));
        myConvertBack = convertBack ?? throw new ArgumentNullException(nameof(convertBack));
        // The UI copy starts from the converted current setting and is named after the settings
        // property with a "*UI" suffix.
        myUiProperty = new Property<TOut>($"{settingsProperty}*UI", convert(mySettingsProperty.Value));
      }

      public IProperty<TOut> UiProperty => myUiProperty;

      public void Reset() => myUiProperty.Value = myConvert(mySettingsProperty.Value);

      public void Apply() => mySettingsProperty.Value = myConvertBack(myUiProperty.Value);

      /// <summary>
      /// Calls convertBack and discards its result, so a value the conversion rejects by throwing
      /// surfaces here, before OnOk applies anything. Otherwise the method returns true.
      /// </summary>
      public bool Validate()
      {
        var value = myUiProperty.Value;
        myConvertBack(value);
        return true;
      }

      /// <summary>
      /// Two bindings are equal when they wrap the same settings property object, whatever
      /// converters they hold.
      /// </summary>
      private bool Equals(BoundProperties<TIn, TOut> other) => ReferenceEquals(mySettingsProperty, other.mySettingsProperty);

      public override bool Equals(object obj)
      {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((BoundProperties<TIn, TOut>) obj);
      }

      /// <summary>
      /// Uses the runtime identity hash so that it agrees with the reference-based Equals.
      /// </summary>
      public override int GetHashCode() => ReferenceEquals(mySettingsProperty, null) ? 0 : RuntimeHelpers.GetHashCode(mySettingsProperty);
    }

    public override bool OnOk()
    {
      // All stops at the first false, and in that case nothing is applied and the dialog reports
      // failure.
      if (!myBoundProperties.All(p => p.Validate()))
        return false;
      // Reached only after every binding validated, so settings are written only when the whole
      // page is valid.
      foreach (var boundProperty in myBoundProperties)
        boundProperty.Apply();

      return true;
    }
  }

  [ShellComponent(Instantiation.DemandAnyThreadUnsafe)]
  public class DotTraceIdeSpecificGeneralOptions
  {
    /// <summary>
    /// The base version adds nothing to the page; subclasses can append IDE-specific controls to
    /// it.
    /// </summary>
    public virtual void Append(DotTraceIdeGeneralOptionsPage @this)
    {
    }
  }
}
