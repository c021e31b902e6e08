// Stands in for the DevTools protocol's Debugger domain: pauses and resuming.
using System.Collections.Generic;
using ChromeProtocol.Core;

namespace ChromeProtocol.Domains
{
  public static class Debugger
  {
    /// <summary>
    /// Debugger.enable returns a debugger id, which this stub types as plain object.
    /// </summary>
    public static ICommand<object> Enable() => new Command<object>("Debugger.enable");

    public static ICommand<object> Resume() => new Command<object>("Debugger.resume");

    public sealed class ScopeType
    {
      public string Type { get; set; } = "";
      public Runtime.RemoteObjectType Object { get; set; } = null!;
    }

    public sealed class CallFrameType
    {
      public string FunctionName { get; set; } = "";
      public List<ScopeType> ScopeChain { get; set; } = new();
    }

    public sealed class Paused
    {
      public List<CallFrameType> CallFrames { get; set; } = new();
      public string Reason { get; set; } = "";
    }
  }
}
