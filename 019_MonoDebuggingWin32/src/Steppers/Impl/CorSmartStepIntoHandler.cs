/*
 * Registers the shared smart step into handler for this debugger type, binding it to the Cor
 * thread, after-step state and step context types.
 */
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;

namespace Mono.Debugging.Win32.Steppers.Impl
{
    [DebuggerSessionComponent(typeof(CorDebuggerType))]
    public class CorSmartStepIntoHandler : SmartStepIntoHandler<Threads.ICorThread, CorAfterStepState, CorStepContext>
    {
        public CorSmartStepIntoHandler(CorDebuggerSession session, ILogger logger) : base(session, logger)
        {
        }
    }
}
