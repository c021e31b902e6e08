/*
 * An exception that carries only a message and adds no data of its own.
 */
using System;

namespace Mono.Debugging.Client
{
  public class DataBreakpointInitializationException : Exception
  {
    public DataBreakpointInitializationException(string message)
      : base(message)
    {
    }
  }
}
