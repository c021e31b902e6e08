// Stand-in for the platform's logger helpers that run a call and log what it throws instead of passing it on.
using System;

namespace JetBrains.Util
{
  public static class LoggerCatchEx
  {
    /// <summary>The call's result; the default one, with the error logged, when it throws.</summary>
    public static T CatchAsOuterDataError<T>(this ILogger logger, Func<T> func)
    {
      try
      {
        return func();
      }
      catch (Exception e)
      {
        logger.Error(e);
        return default;
      }
    }
  }
}
