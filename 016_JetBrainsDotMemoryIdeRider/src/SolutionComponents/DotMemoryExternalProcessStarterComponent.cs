/*
 * Sets up how the external profiler process is started for a solution. The executable directory
 * comes from this assembly's location and the process name is "JetBrains.Profilers". The launch
 * flags and command-line arguments come from DotMemorySettings.
 */
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.Application.Threading;
using JetBrains.Application.Processes;
using JetBrains.DotMemory.Ide.Rider.Options;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Util;

namespace JetBrains.DotMemory.Ide.Rider.SolutionComponents
{
    [SolutionComponent]
    public sealed class DotMemoryExternalProcessStarterComponent : ExternalProcessStarter<DotMemoryBackendModel>
    {
        /// <summary>
        /// Settings are read once, here, and their values are handed to the base. A later change to
        /// UseGpuRenderer or CommandLineArguments does not reach these arguments. GPU rendering is
        /// added only when UseGpuRenderer is true; otherwise ExternalProcessKind.None leaves the
        /// Rider flag alone.
        /// </summary>
        public DotMemoryExternalProcessStarterComponent(Lifetime lifetime,
            IExternalProcessFacade<DotMemoryBackendModel> externalProcessFacade,
            IExternalProcessEnvironmentMutator mutator,
             IShellLocks shellLocks,
             IProcessStartInfoPatcher infoPatcher,
            DotMemorySettings dmSettings, ILogger logger) :
            base(typeof(DotMemoryExternalProcessStarterComponent).Assembly.GetPath()
                    .Directory,
                "JetBrains.Profilers",
                ExternalProcessKind.Rider | (dmSettings.UseGpuRenderer.Value ? 
                                                 ExternalProcessKind.AllowGpuRenderer : 
                                                 ExternalProcessKind.None),
                dmSettings.CommandLineArguments.Value,
                lifetime, mutator, logger, shellLocks, infoPatcher, externalProcessFacade)
        {
        }   
    }
}
