// Stands in for the DevTools protocol client's error: the browser answered a command with an error.
using System;

namespace ChromeProtocol.Core
{
  public class ProtocolErrorException : Exception
  {
    public ProtocolErrorException(int code, string message) : base($"{message} ({code})") => Code = code;

    public int Code { get; }
  }
}
