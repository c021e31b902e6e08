// Stands in for the platform's HRESULT helpers: failure test, message and exception for a code.
using System;
using System.Runtime.InteropServices;

namespace JetBrains.Interop.WinApi
{
  public static class HResultHelpers
  {
    public static bool FAILED(int hr) => hr < 0;

    public static string GetFullMessageForHr(HResults hr) =>
      Enum.IsDefined(typeof(HResults), hr) ? $"{hr} (0x{(int)hr:X8})" : $"HRESULT 0x{(int)hr:X8}";

    /// <summary>An exception telling the message and the code when the code is a failure, else null.</summary>
    public static Exception GetExceptionIfFailed(int hr, string message) =>
      FAILED(hr) ? new COMException($"{message}: {GetFullMessageForHr((HResults)hr)}", hr) : null;
  }
}
