/*
 * Event data holding a busy flag and a description, which only code in the same assembly can set.
 */
using System;

namespace Mono.Debugging.Client.Events
{
  public class BusyStateEventArgs : EventArgs
  {
    public bool IsBusy { get; internal set; }

    public string Description { get; internal set; }
  }
}
