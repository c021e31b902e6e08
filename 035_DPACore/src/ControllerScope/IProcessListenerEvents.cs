/*
 * Observable signals that mirror a process's lifecycle. The start signal pairs the process id with
 * an optional key process id, and the other signals carry an exit code, a flag or nothing.
 */
using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace DPA.Core.ControllerScope
{
    public interface IProcessListenerEvents
    {
        ISignal<(int processId, int? keyProcessId)> StartNotified { get; }

        ISignal<int> ProcessTerminated { get; }

        ISignal<bool> ProcessWillTerminate { get; }
        
        ISignal<Unit> ProcessNotStarted { get; }
    }
}
