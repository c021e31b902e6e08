// Stands in for the CLR debugging API binding's HRESULT helpers: matching a result against codes and throwing on failure.
using System;
using JetBrains.Interop.WinApi;

namespace JetBrains.Debugger.CorApi.Utilities
{
  public static class CorHResultUtil
  {
    public static bool IsOneOfHResults(int hresult, params HResults[] hresults) => Array.IndexOf(hresults, (HResults)hresult) >= 0;

    /// <summary>Throws the error that <paramref name="error"/> makes of the message and the code when the call failed.</summary>
    public static void ThrowIfFailed(int hresult, string message, Func<string, Exception> error)
    {
      if (hresult < 0)
        throw error($"{message}: {(HResults)hresult} (0x{hresult:X8})");
    }
  }
}
