/*
 * Entry points for launching or attaching to a process. Each returns an asynchronous ProcessResult
 * for a build configuration and takes the process listener events to wire in.
 */
using System.Threading.Tasks;
using DPA.Core.Model;
using JetBrains.Annotations;
using JetBrains.Rider.Model;

namespace DPA.Core.ControllerScope
{
    public interface IRiderMediator
    {
        Task<ProcessResult> OnProcessStarting(BuildConfigurationInfo buildConfigurationInfo,
            bool debug,
            string exePath,
            StartingEnvironmentVars vars,
            IProcessListenerEvents processListenerEvents,
            int? pid
            );

        /// <summary>
        /// Here exePath is marked as possibly null and pid is required; on launch it is the pid
        /// that is optional.
        /// </summary>
        Task<ProcessResult> OnProcessAttach(BuildConfigurationInfo buildConfigurationInfo, 
            bool debug,
            int pid,
            [CanBeNull] string exePath,
            bool monitoringOnly,
            bool native,
            IProcessListenerEvents processListenerEvents);
    }
}
