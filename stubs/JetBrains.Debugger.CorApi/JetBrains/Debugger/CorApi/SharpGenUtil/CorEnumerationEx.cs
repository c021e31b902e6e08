// Stand-in for the CLR debugging API binding's helpers that read the API's enumerators into lists, keeping the failure code.
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.SharpGenUtil
{
  public static class CorEnumerationEx
  {
    public static (int hr, IList<ICorDebugChain> chains) GetChainsSafe(this ICorDebugThread thread)
    {
      var hr = thread.EnumerateChains(out var chains);
      return hr < 0 ? (hr, new List<ICorDebugChain>()) : Drain<ICorDebugChain>((n, a) => (chains.Next(n, a, out var f), f));
    }

    public static (int hr, IList<ICorDebugFrame> frames) GetFramesSafe(this ICorDebugChain chain)
    {
      var hr = chain.EnumerateFrames(out var frames);
      return hr < 0 ? (hr, new List<ICorDebugFrame>()) : Drain<ICorDebugFrame>((n, a) => (frames.Next(n, a, out var f), f));
    }

    private static (int, IList<T>) Drain<T>(System.Func<uint, T[], (int hr, uint fetched)> next)
    {
      var result = new List<T>();
      var buffer = new T[16];
      while (true)
      {
        var (hr, fetched) = next((uint)buffer.Length, buffer);
        if (hr < 0) return (hr, result);
        for (var i = 0; i < fetched; i++) result.Add(buffer[i]);
        if (fetched < buffer.Length) return (0, result);
      }
    }
  }
}
