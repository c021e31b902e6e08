/*
 * Registers the general options page under id DotMemoryGeneral with the title General. It feeds
 * the base page the unmanaged-memory, command-line-argument and GPU-renderer properties from
 * DotMemorySettings, together with the snapshot settings provider.
 */
using JetBrains.Annotations;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.dotMemory.Core.Workspace;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;

namespace JetBrains.DotMemory.Ide.Rider.Options
{
    [OptionsPage("DotMemoryGeneral", "General", null)]
    public class DotMemoryRiderGeneralOptionsPage : DotMemoryIdeGeneralOptionsPage
    {
        /// <summary>
        /// The three DotMemorySettings properties are the live settings-file values, which the base
        /// page wraps in copies and writes back only on OK.
        /// </summary>
        public DotMemoryRiderGeneralOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext,
            OptionsSettingsSmartContext optionsSettingsSmartContext,
            IconHostBase iconHostBase,
            ICommonFileDialogs commonFileDialogs,
            DotMemorySettings dotMemorySettings,
            [NotNull] DotMemorySnapshotsSettingsProvider settingsProvider, bool wrapInScrollablePanel = false) : base(lifetime, optionsPageContext,
            optionsSettingsSmartContext, iconHostBase, commonFileDialogs, settingsProvider, dotMemorySettings.ShowUnmanagedMemory, dotMemorySettings.CommandLineArguments, dotMemorySettings.UseGpuRenderer, wrapInScrollablePanel)
        {

        }
    }
}
