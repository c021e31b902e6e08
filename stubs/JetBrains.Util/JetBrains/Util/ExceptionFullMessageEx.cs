// Stand-in for the platform's exception helper that joins an exception's messages with its inner ones.
using System;

namespace JetBrains.Util
{
  public static class ExceptionFullMessageEx
  {
    public static string FullMessage(this Exception exception) =>
      exception.InnerException == null ? exception.Message : exception.Message + " ---> " + exception.InnerException.FullMessage();
  }
}
