/*
 * Event data wrapping one Catchpoint, which is assigned in the constructor and read-only
 * afterwards.
 */
using System;

namespace Mono.Debugging.Client.Events
{
  public class CatchpointEventArgs : EventArgs
  {
    public CatchpointEventArgs (Catchpoint cp)
    {
      Catchpoint = cp;
    }

    public Catchpoint Catchpoint { get; }
  }
}
