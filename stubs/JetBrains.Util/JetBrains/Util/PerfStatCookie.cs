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
    private readonly Stopwatch myStopwatch = Stopwatch.StartNew();

    private PerfStatCookie(string name) => myName = name;

    public static PerfStatCookie MeasureScope(string name) => new PerfStatCookie(name);

    public void Dispose() => ourLogger.WhenTrace()?.Log($"{myName}: {myStopwatch.ElapsedMilliseconds} ms");
  }
}
