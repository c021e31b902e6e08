/*
 * Asks the processor to prepare for a collector session that is starting. From the start
 * arguments, the data session and the process lifetime, it asynchronously yields the collector
 * parameters to use. SessionStartingArgs bundles the build configuration, the process info, and
 * five flags describing how the process runs.
 */
namespace DPA.Core.ControllerScope
{
    [JetBrains.Application.Parts.DerivedComponentsInstantiationRequirement(JetBrains.Application.Parts.InstantiationRequirement.DemandAnyThread)]
    public interface IProcessorFacade
    {
        System.Threading.Tasks.Task<DPA.Core.Processing.CollectorParameters> SessionStarting(IProcessorFacade.SessionStartingArgs sessionStartingArgs, DPA.Core.DataSessionScope.IDataSession dataSession, ProcessLifetime processLifetime);
        /// <summary>
        /// Positional record struct, so equality compares all seven members; the shorter
        /// constructor builds ProcessInfo from the start info's image name and process id.
        /// </summary>
        public record struct SessionStartingArgs(DPA.Core.Model.BuildConfigurationInfo BuildConfigurationInfo, 
            DPA.Core.Session.ProcessInfo ProcessInfo, 
            bool UnderDebug,
            bool IsChild, 
            bool MonitoringOnly,
            bool IsNative,
            bool IsDuplicate)
        {
            /// <summary>A process the environment started, neither debugged nor a child, native or duplicate.</summary>
            public SessionStartingArgs(DPA.Core.Model.BuildConfigurationInfo buildConfigurationInfo, DPA.Core.Processing.Impl.ProcessTree.ProcessStartInfo startInfo)
                : this(buildConfigurationInfo, new DPA.Core.Session.ProcessInfo(startInfo.ImageName, startInfo.ProcessId), false, false, false, false, false)
            {
            }
        }
    }
}
