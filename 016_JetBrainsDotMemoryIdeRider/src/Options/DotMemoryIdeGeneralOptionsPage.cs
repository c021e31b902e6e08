/*
 * Builds the dotMemory general options page, which covers snapshot auto-cleanup by age and by
 * size, the snapshot storage folder, backend command-line arguments, unmanaged-memory display and
 * GPU rendering. Most settings properties are wrapped by GetUiProperty in a BoundProperties copy,
 * and the controls edit that copy. Edits therefore stay local until OnOk checks every copy and
 * then writes each one back to its source. Wrapping the same source twice with the same type
 * arguments throws. The controls are built first and then added in order under two headers,
 * storage and other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Common.Util.Units;
using JetBrains.DataFlow;
using JetBrains.dotMemory.Core.Workspace;
using JetBrains.dotMemory.Resources;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.PathActions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Util;

namespace JetBrains.DotMemory.Ide.Rider.Options
{
    public class DotMemoryIdeGeneralOptionsPage : BeSimpleOptionsPage
    {
        /// <summary>
        /// Holds every wrapper made by GetUiProperty. The set compares wrappers by source-property
        /// identity, which is how a repeated binding is detected, and OnOk walks it to validate and
        /// apply.
        /// </summary>
        private readonly HashSet<IBoundProperties> myBoundProperties;
        public DotMemoryIdeGeneralOptionsPage(
            Lifetime lifetime,
            OptionsPageContext optionsPageContext,
            OptionsSettingsSmartContext optionsSettingsSmartContext,
            IconHostBase iconHostBase,
            ICommonFileDialogs commonFileDialogs,
            DotMemorySnapshotsSettingsProvider settingsProvider,
            IProperty<bool> showUnmanagedMemory,
            IProperty<string> commandLineArguments,
            IProperty<bool> useGpuRenderer,
            bool wrapInScrollablePanel = false) : base(lifetime, optionsPageContext, optionsSettingsSmartContext, wrapInScrollablePanel)
        {
            myBoundProperties = new HashSet<IBoundProperties>();

            var argsProperty = GetUiProperty(commandLineArguments);

            var showUnmanagedMemoryUi = GetUiProperty(showUnmanagedMemory)
                .GetBeCheckBox(lifetime, TextResources.Options_ShowUnmanagedMemory_Label);

            // Day count for cleanup by age, edited on a copy through a spinner limited to 0..9999,
            // next to a days label.
            var cleanupByDateThresholdUiProp = GetUiProperty(settingsProvider.CleanupByDateThreshold);
            var cleanupByDateThresholdUI =
                BeControls.GetAutoGrid(GridOrientation.Horizontal,
                    cleanupByDateThresholdUiProp.GetBeSpinner(lifetime, 0, 9999),
                    TextResources.Word_days.GetBeLabel());

            // The spinner and label are enabled only while the provider's enable flag is set, for
            // the page lifetime, so clearing the checkbox greys out the threshold.
            settingsProvider.IsAutoCleanupByDateEnabled.FlowIntoRd(lifetime, cleanupByDateThresholdUI.Enabled);

            // The enable checkbox is bound to the provider's property itself rather than to a
            // GetUiProperty copy, so it takes no part in the OnOk apply step.
            var autoCleanupByDateUI = BeControls.GetAutoGrid(GridOrientation.Horizontal,
                settingsProvider.IsAutoCleanupByDateEnabled.GetBeCheckBox(lifetime,
                    TextResources.AutoCleanupByDateCheckBoxText), cleanupByDateThresholdUI);

            // Same layout as the age threshold, with the spinner counted in gigabytes.
            var cleanupBySizeThresholdUiProp = GetUiProperty(settingsProvider.CleanupBySizeThreshold);
            var cleanupBySizeThresholdUI = BeControls.GetAutoGrid(GridOrientation.Horizontal,
                cleanupBySizeThresholdUiProp.GetBeSpinner(lifetime, 0, 9999),
                JetBrains.Common.Util.Resources.Strings.SizeUnits_Labels_GB.GetBeLabel());

            settingsProvider.IsAutoCleanupBySizeEnabled.FlowIntoRd(lifetime, cleanupBySizeThresholdUI.Enabled);

            var autoCleanupBySizeUI = BeControls.GetAutoGrid(GridOrientation.Horizontal,
                settingsProvider.IsAutoCleanupBySizeEnabled.GetBeCheckBox(lifetime,
                    TextResources.AutoCleanupBySizeCheckBoxText),
                cleanupBySizeThresholdUI);

            var useGpuUiProp = GetUiProperty(useGpuRenderer);
            var useGpu = useGpuUiProp.GetBeCheckBox(lifetime, TextResources.Options_BackendGpuSwitch_Label);

            var otherSectionUI = BeControls.GetAutoGrid(GridOrientation.Horizontal,
                TextResources.Options_BackendCommandLineArgs_Label.GetBeLabel(),
                argsProperty.GetBeTextBox(lifetime)).WithMargin(BeMargins.Create(1, 0, 0, 0));

            // The current storage path, read once here and passed twice to the folder chooser.
            var storageLocation = settingsProvider.SnapshotsStoragePath.Value;

            AddHeader(TextResources.Options_WorkspaceStorageDirectory_RiderLabel);
            AddControl(autoCleanupByDateUI);
            AddControl(autoCleanupBySizeUI);

            // The chooser edits a string copy of the path: FullPath on the way out, and
            // FileSystemPath.Parse on the way back when OK applies it. A missing or relative path
            // only raises a warning.
            AddFolderChooserOption(GetUiProperty(settingsProvider.SnapshotsStoragePath, file => file.FullPath, name => FileSystemPath.Parse(name)), storageLocation, storageLocation,
                iconHostBase, commonFileDialogs, null, TextResources.Options_StorageLocation_Label,
                new[]
                {
                    (BeSimplePathValidationRules.SHOULD_EXIST, ValidationStates.WARNING),
                    (BeSimplePathValidationRules.SHOULD_BE_ABSOLUTE, ValidationStates.WARNING)
                },
                path =>
                {
                    // Checks the parent, not the path itself, so a folder that does not exist yet
                    // passes as long as its parent exists and is writable. For example, for C:\a\b
                    // the check runs on C:\a.
                    if (!path.Parent.ExistsDirectory)
                        return (JetBrains.IDE.Resources.Strings.PathDoesnTExist_Text, ValidationStates.WARNING);
                    else if (!DirectoryUtil.HasWritePermissionOnDir(path.Parent.FullPath))
                        return (string.Format(TextResources.Options_StorageLocation_PathIsNotWriteable,
                            path.Parent.FullPath), ValidationStates.WARNING);

                    // Normal state with no message means both parent checks passed.
                    return ("", ValidationStates.NORMAL);
                });

            AddHeader(TextResources.Options_OtherSection_RiderLabel);
            AddControl(otherSectionUI);
            AddControl(showUnmanagedMemoryUi);
            AddControl(useGpu);
        }

        /// <summary>
        /// Identity conversion for settings the control can edit in their own type.
        /// </summary>
        private IProperty<T> GetUiProperty<T>(IProperty<T> settingsProperty)
        {
            return GetUiProperty(settingsProperty, t => t, t => t);
        }
        
        /// <summary>
        /// Add returns false when an equal wrapper is already registered, meaning the same source
        /// instance with the same TIn and TOut, and that case throws instead of binding twice.
        /// </summary>
        private IProperty<TOut> GetUiProperty<TIn, TOut>(IProperty<TIn> settingsProperty, Func<TIn, TOut> convert,Func<TOut, TIn> convertBack)
        {
            var p = new BoundProperties<TIn, TOut>(settingsProperty, convert, convertBack);
            if (!myBoundProperties.Add(p))
                throw new InvalidOperationException($"The property {settingsProperty.Id} has been bound to UI before");
            return p.UiProperty;
        }

        /// <summary>
        /// Every copy is checked before any is written, and All stops at the first false, so OK
        /// applies all edits or none. Apply then runs in the hash set's enumeration order.
        /// </summary>
        public override bool OnOk()
        {
            if (!myBoundProperties.All(p => p.Validate()))
                return false;
            foreach (var p in myBoundProperties)
                p.Apply();
            return true;
        }

        /// <summary>
        /// Ties a UI-side copy to its settings property, covering validation, write-back and
        /// reload.
        /// </summary>
        private interface IBoundProperties
        {
            void Reset();
            void Apply();
            bool Validate();
        }

        //This is the property that we bind to UI. Type of
        //source property is TIn, and type needed by UI is
        //TOut
        private class BoundProperties<TIn, TOut> : IBoundProperties
        {
            private readonly Func<TIn, TOut> myConvert;

            private readonly Func<TOut, TIn> myConvertBack;

            private readonly IProperty<TIn> mySettingsProperty;

            /// <summary>
            /// The value the control edits. It starts from the converted source value, so the
            /// control opens showing the current setting.
            /// </summary>
            private readonly Property<TOut> myUiProperty;
            public BoundProperties(
                [NotNull] IProperty<TIn> settingsProperty,
                [NotNull] Func<TIn, TOut> convert,
                [NotNull] Func<TOut, TIn> convertBack)
            {
                mySettingsProperty = settingsProperty ?? throw new ArgumentNullException(nameof(settingsProperty));
                myConvert = convert ?? throw new ArgumentNullException(nameof(convert));
                myConvertBack = convertBack ?? throw new ArgumentNullException(nameof(convertBack));

                // Named after the source property's string form plus "*UI".
                myUiProperty = new Property<TOut>($"{settingsProperty}*UI", convert(mySettingsProperty.Value));
            }

            public IProperty<TOut> UiProperty => myUiProperty;

            public void Reset()
            {
                // Discards edits by reloading the converted source value.
                myUiProperty.Value = myConvert(mySettingsProperty.Value);
            }

            public void Apply()
            {
                // Writes the edited value back into the settings property, converted to TIn.
                mySettingsProperty.Value = myConvertBack(myUiProperty.Value);
            }

            public bool Validate()
            {
                // Runs the back-conversion only to see whether it completes, and discards the
                // result. If it throws, the exception leaves Validate instead of becoming false.
                myConvertBack(myUiProperty.Value);
                return true;
            }

            /// <summary>
            /// Two wrappers match when they wrap the same source instance, compared by reference.
            /// </summary>
            private bool Equals(BoundProperties<TIn, TOut> other)
            {
                return ReferenceEquals(mySettingsProperty, other.mySettingsProperty);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                // Different TIn or TOut give different closed types, so such wrappers never
                // compare equal, even over the same source.
                if (obj.GetType() != GetType()) return false;
                return Equals((BoundProperties<TIn, TOut>) obj);
            }

            public override int GetHashCode()
            {
                // Identity hash, which agrees with the reference comparison in Equals even if the
                // source property overrides GetHashCode.
                return mySettingsProperty != null
                    ? RuntimeHelpers.GetHashCode(mySettingsProperty)
                    : 0;
            }
        }
    }
    
}
