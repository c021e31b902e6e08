// Stand-in for the platform's exception renderer: an exception whose message tells the whole chain.
using System;

namespace JetBrains.Util
{
  public static class ExceptionRenderer
  {
    public static Exception RenderException(Exception exception) => exception.RenderException();
  }
}
