/*
 * Registers the shared dotMemory profiler product settings as a shell component in this host,
 * passing lifetime, settings factory and host info straight to the base class and adding nothing
 * of its own.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Parts;
using JetBrains.Common.Util.Shell;
using JetBrains.dotMemory.Core.Settings;
using JetBrains.Lifetimes;

namespace JetBrains.DotMemory.Ide.Rider.Options
{
    [ShellComponent(InstantiationEx.LegacyDefault)]
    public class DotMemoryRiderProfilerProductSettings : DotMemoryProfilerProductSettings
    {
        public DotMemoryRiderProfilerProductSettings(Lifetime lifetime, ISettingsFactory settingsFactory,
            HostInfo hostInfo)
            : base(lifetime, settingsFactory, hostInfo)
        {
        }
    }
}
