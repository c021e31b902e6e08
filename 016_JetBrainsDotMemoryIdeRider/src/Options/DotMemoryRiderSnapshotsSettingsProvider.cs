/*
 * Shell component that provides snapshot settings, such as storage path and cleanup thresholds,
 * for this host. All work is in the base class.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Environment.Components;
using JetBrains.Application.Threading;
using JetBrains.Common.Util.Shell;
using JetBrains.dotMemory.Core.Workspace;
using JetBrains.Lifetimes;

namespace JetBrains.DotMemory.Ide.Rider.Options
{
    [ShellComponent]
    public class DotMemoryRiderSnapshotsSettingsProvider : DotMemorySnapshotsSettingsProvider
    {
        /// <summary>
        /// Asks for the host-specific DotMemoryRiderProfilerProductSettings, so the container
        /// supplies that component as the shared product settings.
        /// </summary>
        public DotMemoryRiderSnapshotsSettingsProvider(
            Lifetime lifetime,
            [NotNull] DotMemoryRiderProfilerProductSettings productSharedSettings,
            [NotNull] HostInfo hostInfo, [NotNull] ISettingsFactory settingsFactory,
            [NotNull] IThreading threading,
            [NotNull] IAnyProductSettingsLocation productLocation)
            : base(lifetime, productSharedSettings, hostInfo, settingsFactory, threading, productLocation)
        {
        }
    }
}
