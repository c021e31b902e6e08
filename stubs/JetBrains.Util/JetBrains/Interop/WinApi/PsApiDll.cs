// Stand-in for the platform's psapi interop: the modules a process loaded, on Windows only.
using System.Runtime.InteropServices;
using System.Text;

namespace JetBrains.Interop.WinApi
{
  public static unsafe class PsApiDll
  {
    [DllImport("psapi.dll", EntryPoint = "EnumProcessModules", SetLastError = true)]
    private static extern bool EnumProcessModulesImpl(void* hProcess, void** lphModule, uint cb, uint* lpcbNeeded);

    /// <summary>The handles of the process's modules; an HRESULT, negative when the call failed.</summary>
    public static int EnumProcessModules(void* hProcess, void** lphModule, uint cb, uint* lpcbNeeded) =>
      EnumProcessModulesImpl(hProcess, lphModule, cb, lpcbNeeded) ? 0 : Marshal.GetHRForLastWin32Error();

    [DllImport("psapi.dll", CharSet = CharSet.Unicode)]
    public static extern uint GetModuleFileNameExW(void* hProcess, void* hModule, StringBuilder lpFilename, uint nSize);
  }
}
