// Stand-in for the platform's kernel32 interop: the calls the parts make, on Windows only.
using System.Runtime.InteropServices;

namespace JetBrains.Interop.WinApi
{
  public static unsafe class Kernel32Dll
  {
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern int IsWow64Process2(void* hProcess, out ushort processMachine, out ushort nativeMachine);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    public static extern void* CreateFileW(string fileName, uint desiredAccess, uint shareMode, void* securityAttributes,
      uint creationDisposition, uint flagsAndAttributes, void* templateFile);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern int DuplicateHandle(void* sourceProcess, void* sourceHandle, void* targetProcess, void** targetHandle,
      uint desiredAccess, int inheritHandle, uint options);

    [DllImport("kernel32.dll")]
    public static extern int QueryPerformanceCounter(ulong* performanceCount);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern int SetFileInformationByHandle(void* file, Constants.FILE_INFO_BY_HANDLE_CLASS informationClass, void* information, uint size);

    public static class Helpers
    {
      private const ushort IMAGE_FILE_MACHINE_I386 = 0x014c;

      /// <summary>True when the process runs as 32-bit x86 code under emulation, on x64 and Arm64 alike.</summary>
      public static bool IsWow64Process_CompatibleUsageWithArm64(void* hProcess) =>
        IsWow64Process2(hProcess, out var processMachine, out _) != 0 && processMachine == IMAGE_FILE_MACHINE_I386;
    }
  }
}
