// Stand-in for the platform's log event listener: receives formatted log lines.
using System;

namespace JetBrains.Util.Logging
{
  public interface ILogEventListener : IDisposable
  {
    void OnLogEvent(string text);
  }
}
