/*
 * Pairs a raw handle value, narrowed to int, with the process id of its owner; the factory fills
 * both from the current process.
 */
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.Assembler;

public struct InterProcessHandle
{
    public int Handle;
    public int OwnerPid; // pid of handle's owner process

    public static InterProcessHandle CreateForCurrentProcess(SafeFileHandle handle) => new()
    {
        Handle = handle.DangerousGetHandle().ToInt32(),
        OwnerPid = System.Diagnostics.Process.GetCurrentProcess().Id
    };
}
