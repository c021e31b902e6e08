// Addition to the soft debugger client library: what a runtime of a given protocol version does, where versions differ.
namespace Mono.Debugger.Soft.Mono.Debugger.Soft
{
  public static class VirtualMachineVersionEx
  {
    /// <summary>
    /// Whether the runtime's start event carries the suspension it keeps: Debian's runtime (protocol 2.x) reports none,
    /// though it waits at its start event until resumed.
    /// </summary>
    public static bool VM_STARTUP_EVENT_HasCorrectSuspendPolicy(VersionInfo version) => version.MajorVersion > 2;

    /// <summary>Whether the runtime tells a thread's native id (protocol 2.1 on).</summary>
    public static bool Thread__RetrievingNativeThreadIdSupported(this VersionInfo version) => version.AtLeast(2, 1);
  }
}
