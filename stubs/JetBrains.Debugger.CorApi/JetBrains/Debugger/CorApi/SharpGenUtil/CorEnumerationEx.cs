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

    /// <summary>All the enumerator's items, read by its Next until it gives fewer than asked for; stops at a failure.</summary>
    public static List<T> ToList<TEnum, T>(this TEnum enumerator, CorEnumNext<TEnum, T> next)
    {
      var (_, items) = Drain<T>((n, a) => (next(enumerator, n, a, out var f), f));
      return (List<T>) items;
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
