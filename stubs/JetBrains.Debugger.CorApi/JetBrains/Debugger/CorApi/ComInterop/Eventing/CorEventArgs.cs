// Stand-in for the CLR debugging API binding's base of managed callback event arguments.
using System;

namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorEventArgs : EventArgs
  {
    /// <summary>The thread the callback names; null for events of no thread.</summary>
    public ICorDebugThread Thread { get; set; }

    /// <summary>The thread the callback names with its id; null for events of no thread.</summary>
    public ThreadDescriptor ThreadInfo { get; set; }

    /// <summary>Which managed callback raised the event.</summary>
    public ManagedCallbackType CallbackType { get; set; }

    /// <summary>Whether the debuggee runs on once the event is handled.</summary>
    public bool Continue { get; set; }

    /// <summary>A callback's thread and its id.</summary>
    public class ThreadDescriptor
    {
      public ThreadDescriptor(ICorDebugThread thread, uint id)
      {
        Thread = thread;
        Id = id;
      }

      public ICorDebugThread Thread { get; }

      public uint Id { get; }
    }
  }
}
