// Stand-in for the platform's UI dispatcher proxy contract: a window that runs queued actions on its UI thread.
using System;
using JetBrains.Util;

namespace JetBrains.Services
{
  public interface IPlatformDispatcherProxy
  {
    void UpdateLogger(ILogger logger);

    void EnqueueTask(Action action);
  }
}
