using System;

namespace JetBrains.DPA
{
  public static class ExceptionTextEx
  {
    /// <summary>The exception as the backend sends it to the IDE: its message and its full text.</summary>
    public static ExceptionText RenderException(this Exception exception) => new ExceptionText(exception.Message, exception.ToString());
  }
}
