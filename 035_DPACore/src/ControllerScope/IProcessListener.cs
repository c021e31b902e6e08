/*
 * Receives lifecycle notifications for a launched process: its start with a process id, impending
 * and actual termination, or failure to start.
 */
namespace DPA.Core.ControllerScope
{
    public interface IProcessListener
    {
        void StartNotified(int processId);

        void ProcessTerminated(int exitCode);

        void ProcessWillTerminate(bool willBeDestroyed);
        
        void ProcessNotStarted();
    }
}
