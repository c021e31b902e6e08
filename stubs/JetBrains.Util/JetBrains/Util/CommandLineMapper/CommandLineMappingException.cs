// Stand-in for the platform's command-line mapping error.
using System;

namespace JetBrains.Util.CommandLineMapper
{
  public class CommandLineMappingException : Exception
  {
    public CommandLineMappingException(string message) : base(message)
    {
    }
  }
}
