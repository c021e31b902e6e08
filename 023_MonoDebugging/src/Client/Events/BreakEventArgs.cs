/*
 * Event data wrapping one BreakEvent, which is set in the constructor and read-only afterwards.
 */
using System;

namespace Mono.Debugging.Client.Events
{
  public class BreakEventArgs : EventArgs
  {
    public BreakEventArgs (BreakEvent be)
    {
      BreakEvent = be;
    }

    public BreakEvent BreakEvent { get; }
  }
}
