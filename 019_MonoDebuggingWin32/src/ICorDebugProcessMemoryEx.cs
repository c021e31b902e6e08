/*
 * Moves single unmanaged values between the debuggee's memory and the debugger as raw bytes, sized
 * by marshalling. A read or write that the API refuses throws, and so does one that moves fewer
 * bytes than the value's size, so no partial value is ever returned.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  /// <summary>Unmanaged values read from and written to the debuggee's memory.</summary>
  public static class ICorDebugProcessMemoryEx
  {
    public static T ReadValue<T>(this ICorDebugProcess process, ulong address) where T : unmanaged
    {
      // For example, a long gives an 8-byte buffer, and exactly 8 bytes must come back; a read of
      // 6 throws.
      var bytes = new byte[Marshal.SizeOf<T>()];
      process.ReadMemory(address, (uint) bytes.Length, bytes, out var read).AssertSucceeded($"Could not read the memory at 0x{address:X}.");
      if ((int) read != bytes.Length)
        throw new InvalidOperationException($"Read {read} of {bytes.Length} bytes at 0x{address:X}.");
      return MemoryMarshal.Read<T>(bytes);
    }

    public static void WriteValueToMemory<T>(this ICorDebugProcess process, ulong address, T value) where T : unmanaged
    {
      var bytes = new byte[Marshal.SizeOf<T>()];
      MemoryMarshal.Write(bytes, in value);
      process.WriteMemory(address, (uint) bytes.Length, bytes, out var written).AssertSucceeded($"Could not write the memory at 0x{address:X}.");
      if ((int) written != bytes.Length)
        throw new InvalidOperationException($"Wrote {written} of {bytes.Length} bytes at 0x{address:X}.");
    }
  }
}
