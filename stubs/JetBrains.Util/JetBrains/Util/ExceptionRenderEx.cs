// Stand-in for the platform's exception rendering helper: an exception whose message tells the whole chain.
using System;

namespace JetBrains.Util
{
  public static class ExceptionRenderEx
  {
    public static Exception RenderException(this Exception exception) => new Exception(exception.FullMessage(), exception);
  }
}
