// Stand-in for the platform's ntdll interop: process suspend and resume, on Windows only.
using System.Runtime.InteropServices;

namespace JetBrains.Interop.WinApi
{
  public static unsafe class NtDllDll
  {
    [DllImport("ntdll.dll", EntryPoint = "NtSuspendProcess")]
    private static extern int NtSuspendProcessImpl(void* hProcess);

    [DllImport("ntdll.dll", EntryPoint = "NtResumeProcess")]
    private static extern int NtResumeProcessImpl(void* hProcess);

    public static NtStatus NtSuspendProcess(void* hProcess) => new NtStatus(NtSuspendProcessImpl(hProcess));

    public static NtStatus NtResumeProcess(void* hProcess) => new NtStatus(NtResumeProcessImpl(hProcess));
  }
}
