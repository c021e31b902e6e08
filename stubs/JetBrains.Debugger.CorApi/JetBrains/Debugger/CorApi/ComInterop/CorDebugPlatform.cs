// Stand-in for the CLR debugging API enum CorDebugPlatform: the values used.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugPlatform
  {
    CORDB_PLATFORM_WINDOWS_X86 = 0,
    CORDB_PLATFORM_WINDOWS_AMD64 = 1,
    CORDB_PLATFORM_WINDOWS_ARM = 5,
    CORDB_PLATFORM_WINDOWS_ARM64 = 7,
    CORDB_PLATFORM_POSIX_AMD64 = 8,
    CORDB_PLATFORM_POSIX_X86 = 9,
    CORDB_PLATFORM_POSIX_ARM = 10,
    CORDB_PLATFORM_POSIX_ARM64 = 11
  }
}
