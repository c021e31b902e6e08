/*
 * Exposes dotMemory options as live properties backed by a GlobalSettingsStorage.DotSettings file
 * in the host folder, which stays open for the component lifetime. Unmanaged-memory display comes
 * from OptionsGeneralSettingsKey, while GPU rendering and command-line arguments come from
 * DotMemoryRiderSettings. WorkspaceDir is a string mirror of the snapshot storage path, kept in
 * step through a Bind with conversions in both directions.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Common.Util.Shell;
using JetBrains.DataFlow;
using JetBrains.dotMemory.Core.Settings;
using JetBrains.dotMemory.Core.Workspace;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.DotMemory.Ide.Rider.Options
{
    [ShellComponent(InstantiationEx.LegacyDefault)]
    public class DotMemorySettings
    {
        private readonly ISettingsStore mySettings;
        private IContextBoundSettingsStoreLive live;
        /// <summary>
        /// Reads the same CommandLineArguments entry as the public property, but as a separate
        /// property object.
        /// </summary>
        private IProperty<string> cmdArg;
        /// <summary>
        /// String form of the snapshot storage path, kept in step with it by the Bind in the
        /// constructor.
        /// </summary>
        public IProperty<string> WorkspaceDir { get; }
        public IProperty<bool> ShowUnmanagedMemory { get; set; }
        public IProperty<bool> UseGpuRenderer { get; set; }
        public IProperty<string> CommandLineArguments { get; set; }

        public DotMemorySettings(Lifetime lifetime, [NotNull] HostInfo hostInfo, [NotNull] ISettingsFactory settingsFactory,
            ISettingsStore settings, DotMemorySnapshotsSettingsProvider snapshotsSettings)
        {
            mySettings = settings;

            // The settings file lives in the host folder scoped to the application lifetime.
            var path = CompanyGlobalHostFolderLocations.GetHostFolder(hostInfo, HostFolderLifetime.AppLifetime) /
                       "GlobalSettingsStorage.DotSettings";
            var settingsFileCtx = settingsFactory.OpenLiveSettingsFile(path, lifetime);


            WorkspaceDir = new Property<string>("RiderDotMemoryOptions.WorkspaceDirectory");
            ShowUnmanagedMemory = settingsFileCtx.SettingsFile.GetValueProperty<OptionsGeneralSettingsKey, bool>(lifetime,
                (OptionsGeneralSettingsKey s) => s.ShowUnmanagedMemory);
            // Going out, the path becomes FullPath. Coming back, a string that does not parse to
            // an existing directory returns the current storage path, so typing a missing folder
            // leaves the stored path unchanged.
            snapshotsSettings.SnapshotsStoragePath.Bind(lifetime, WorkspaceDir, p => p.FullPath, p =>
            {
                var fp = FileSystemPath.TryParse(p);
                if (!fp.IsValidAndExistDirectory())
                    return snapshotsSettings.SnapshotsStoragePath.Value;
                return fp;
            });

            // A live view of the settings store over the application-wide context, kept for the
            // component lifetime.
            live = settings.BindToContextLive(lifetime, ContextRange.ApplicationWide);
            cmdArg = settingsFileCtx.SettingsFile.GetValueProperty(lifetime,
                (DotMemoryRiderSettings s) => s.CommandLineArguments);
            UseGpuRenderer = settingsFileCtx.SettingsFile.GetValueProperty(lifetime,
                (DotMemoryRiderSettings s) => s.UseGpuRenderer);
            CommandLineArguments = settingsFileCtx.SettingsFile.GetValueProperty(lifetime,
                (DotMemoryRiderSettings s) => s.CommandLineArguments);
        }
    }
}
