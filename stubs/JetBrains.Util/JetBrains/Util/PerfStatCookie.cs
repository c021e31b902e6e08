// Stand-in for the platform's performance statistics cookie: times a named scope and logs it at trace level.
using System;
using System.Diagnostics;
using JetBrains.Diagnostics;

namespace JetBrains.Util
{
  public sealed class PerfStatCookie : IDisposable
  {
    private static readonly ILogger ourLogger = Logging.Logger.GetLogger<PerfStatCookie>();
    private readonly string myName;
    private readonly Action<PerfStatCookie> myOnDispose;
    private readonly Stopwatch myStopwatch = Stopwatch.StartNew();

    private PerfStatCookie(string name, Action<PerfStatCookie> onDispose)
    {
      myName = name;
      myOnDispose = onDispose;
    }

    public static PerfStatCookie MeasureScope(string name) => new PerfStatCookie(name, null);

    /// <summary><paramref name="onDispose"/>, when given, runs as the scope ends.</summary>
    public static PerfStatCookie MeasureScope(string name, Action<PerfStatCookie> onDispose) => new PerfStatCookie(name, onDispose);

    public void Dispose()
    {
      ourLogger.WhenTrace()?.Log($"{myName}: {myStopwatch.ElapsedMilliseconds} ms");
      myOnDispose?.Invoke(this);
    }
  }
}
