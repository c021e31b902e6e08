// Stand-in for the platform's log event listener: receives each log event, or its formatted line.
using System;

namespace JetBrains.Util.Logging
{
  public interface ILogEventListener : IDisposable
  {
#if NETCOREAPP
    void OnLogEvent(string text) { }

    void OnLogEvent(LogEvent logEvent) => OnLogEvent(logEvent.ToString());

    void IDisposable.Dispose() { }
#else
    void OnLogEvent(string text);
#endif
  }
}
