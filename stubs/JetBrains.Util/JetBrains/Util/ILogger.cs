// Stand-in for the platform's logger interface: a log whose level shortcuts come from the diagnostics library.
using JetBrains.Diagnostics;

namespace JetBrains.Util
{
  public interface ILogger : ILog
  {
  }
}
