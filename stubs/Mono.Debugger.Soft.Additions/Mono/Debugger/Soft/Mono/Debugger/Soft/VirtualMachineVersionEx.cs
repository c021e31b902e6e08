// Addition to the soft debugger client library: which protocol versions behave in which way.
namespace Mono.Debugger.Soft.Mono.Debugger.Soft
{
  public static class VirtualMachineVersionEx
  {
    /// <summary>
    /// Runtimes before protocol 2.8 sent the start event without suspending the VM as its policy said.
    /// </summary>
    public static bool VM_STARTUP_EVENT_HasCorrectSuspendPolicy(VersionInfo version) => version.AtLeast(2, 8);
  }
}
