using System;

namespace DPA.Core.DataCollector
{
    /// <summary>
    /// These values are bit flags over 64 bits; a new flag must take an unused bit or it will alias
    /// an existing one.
    /// </summary>
    [Flags]
    public enum CollectFlags : ulong
    {
        None = 0,
        ProcessEvents     = 0x1,
        // CLR
        
        // events marked with CRITICAL_EVENTS keyword are needed for debugger dispatch, present only in runtimes >= 3.0
        // TaskSetName is NOT critical as of now
        DispatchDebugger  = 0x2,
        /// <summary>
        /// Setting WriteDebugger without DispatchDebugger is not a valid combination.
        /// </summary>
        WriteDebugger     = 0x4, // should always appear with DispatchDebugger
        CollectDebugger   = DispatchDebugger | WriteDebugger,
        RuntimeMetadata   = 0x8,
        RundownMetadata   = 0x10,
        // A session of a child process forked by a monitored one.
        IsChildSession    = 0x20,
        /// <summary>The session is not stopped when a profiler attaches to the process.</summary>
        DpaIgnoreProfiling = 0x40,
        AllocationSampling= 0x100,
        // For Ef.Core == 5
        EfSqlCommandExecuting = 0x200,
        EfSqlCommandExecuted = 0x400,
        EfSqlDataReader = 0x800,
        EfSqlConnection = 0x1000,
        // For framework on Windows
        SystemSqlCommandBefore = 0x2000,
        SystemSqlCommandAfter = 0x4000,
        SystemSqlConnection = 0x8000,
        MicrosoftSqlCommandBefore = 0x10000,
        MicrosoftSqlCommandAfter = 0x20000,
        MicrosoftSqlConnection = 0x40000,
        JbSqlCommandExecuting = 0x80000,
        JbSqlCommandExecuted = 0x100000,
        JbSqlDataReader = 0x200000,
        JbSqlConnection = 0x400000,
        /// <summary>
        /// Covers every SQL provider group: 0x200 through 0x400000, fourteen bits in a row.
        /// </summary>
        AllSqlFlags = EfSqlCommandExecuting | EfSqlCommandExecuted | EfSqlDataReader | EfSqlConnection |
                      SystemSqlCommandBefore | SystemSqlCommandAfter | SystemSqlConnection |
                      MicrosoftSqlCommandBefore | MicrosoftSqlCommandAfter | MicrosoftSqlConnection |
                      JbSqlCommandExecuting | JbSqlCommandExecuted | JbSqlDataReader | JbSqlConnection,
        // ASP.NET Core
        AspController = 0x800000,
        AspHandler = 0x1000000,
        AspViewComponent = 0x2000000,
        AllAspFlags = AspController | AspHandler | AspViewComponent,
        DebugIpc = 0x4000000,

        // KERNEL keywords, can be only one active session at a time
        Win32k = 0x8000000,
        CSwitch = 0x10000000,
        Sampling = 0x20000000, 
        SamplingLow = 0x40000000,
        SamplingHigh = 0x80000000,
        /// <summary>
        /// Gc uses bit 32, so any storage narrower than ulong would drop it.
        /// </summary>
        Gc = 0x100000000,
        /// <summary>
        /// Win32k and Gc are not part of this mask even though they sit in the kernel range.
        /// </summary>
        AllKernelFlags = CSwitch | Sampling | SamplingLow | SamplingHigh,
            
        RuntimeProviderMask = RuntimeMetadata | AllocationSampling | DebugIpc,
        /// <summary>
        /// Any flag in this set needs metadata call stacks to resolve the events it collects.
        /// </summary>
        RequiresMetadataCallStack = AllocationSampling | AllSqlFlags | AllAspFlags | AllKernelFlags,
        DiagnosticsProviderMask = AllSqlFlags | AllAspFlags,

        /// <summary>
        /// DebugIpc is already inside RuntimeProviderMask, so listing it again changes nothing.
        /// </summary>
        AllEvents = RuntimeProviderMask | AllSqlFlags | AllAspFlags | DebugIpc,
            
        /// <summary>
        /// All leaves out WriteDebugger and every kernel flag, including Win32k and Gc.
        /// </summary>
        All = ProcessEvents | DispatchDebugger | RundownMetadata | AllEvents
    }
}
