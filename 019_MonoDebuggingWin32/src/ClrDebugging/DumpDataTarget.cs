/*
 * Serves a dump's platform, memory and thread contexts to the debugging interface by forwarding
 * each request to the data reader. Each request answers 0 on success or E_FAIL.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Interop.WinApi;
using Microsoft.Diagnostics.Runtime;

namespace Mono.Debugging.Win32.ClrDebugging
{
  /// <summary>A dump's memory and threads as the debugging interface reads them.</summary>
  public class DumpDataTarget : ICorDebugDataTarget
  {
    private readonly IDataReader myReader;

    public DumpDataTarget(IDataReader reader)
    {
      myReader = reader;
    }

    public int GetPlatform(out CorDebugPlatform platform)
    {
      var windows = myReader.TargetPlatform == OSPlatform.Windows;
      // Any architecture not listed, X64 included, is reported as AMD64. The OS only chooses
      // between the Windows and POSIX families.
      platform = myReader.Architecture switch
      {
        Architecture.X86 => windows ? CorDebugPlatform.CORDB_PLATFORM_WINDOWS_X86 : CorDebugPlatform.CORDB_PLATFORM_POSIX_X86,
        Architecture.Arm => windows ? CorDebugPlatform.CORDB_PLATFORM_WINDOWS_ARM : CorDebugPlatform.CORDB_PLATFORM_POSIX_ARM,
        Architecture.Arm64 => windows ? CorDebugPlatform.CORDB_PLATFORM_WINDOWS_ARM64 : CorDebugPlatform.CORDB_PLATFORM_POSIX_ARM64,
        _ => windows ? CorDebugPlatform.CORDB_PLATFORM_WINDOWS_AMD64 : CorDebugPlatform.CORDB_PLATFORM_POSIX_AMD64
      };
      return 0;
    }

    public int ReadVirtual(ulong address, byte[] buffer, uint bytesRequested, out uint bytesRead)
    {
      // A partial read still succeeds with the short count, and only a read of zero bytes fails:
      // asking 16 bytes and getting 4 returns 0 with bytesRead 4.
      bytesRead = (uint) myReader.Read(address, buffer.AsSpan(0, (int) bytesRequested));
      return bytesRead > 0 ? 0 : (int) HResults.E_FAIL;
    }

    /// <summary>
    /// Only the first contextSize bytes of the buffer are filled. A thread the reader cannot give a
    /// context for fails.
    /// </summary>
    public int GetThreadContext(uint threadId, uint contextFlags, uint contextSize, byte[] context) =>
      myReader.GetThreadContext(threadId, contextFlags, context.AsSpan(0, (int) contextSize)) ? 0 : (int) HResults.E_FAIL;
  }
}
