// Stand-in for the CLR debugging API binding's base of managed callback event arguments.
using System;

namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorEventArgs : EventArgs
  {
    /// <summary>The thread the callback names; null for events of no thread.</summary>
    public ICorDebugThread Thread { get; set; }
  }
}
