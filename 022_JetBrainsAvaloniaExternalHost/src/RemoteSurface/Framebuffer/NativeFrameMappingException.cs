/*
 * Exception raised when a native shared-memory frame cannot be created or mapped.
 */
using System;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer
{
  public sealed class NativeFrameMappingException : Exception
  {
    public NativeFrameMappingException(string message) : base(message)
    {
    }
  }
}
