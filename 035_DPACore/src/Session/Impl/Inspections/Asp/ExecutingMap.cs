/*
 * Pairs ASP request starts with later lookups. Each ASP before-event stores its timestamp under
 * the request's trace identifier, and TryGetValue removes the entry as it returns it, so each
 * start is consumed once. A debugger break clears the map and stops recording for good, since
 * nothing here resets the flag.
 */
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl.Inspections.Asp
{
  public class ExecutingMap
  {
    private readonly Dictionary<string, ulong> myBeforeTimestampCache = new Dictionary<string, ulong>();
    private bool myDisableProcessing;

    public ExecutingMap(Lifetime lifetime, IDataEventsProvider clrEvents)
    {
      clrEvents.OnAspBeforeEvent.AdviseWithTimestamp(lifetime, aspBeforeEvent =>
      {
        if (!myDisableProcessing)
        {
          // A repeated trace identifier overwrites the earlier timestamp.
          myBeforeTimestampCache[aspBeforeEvent.Event.TraceIdentifier] = aspBeforeEvent.Timestamp;
        }
      });
      clrEvents.OnDebuggerBreak.Advise(lifetime, _ =>
      {
        myDisableProcessing = true;
        myBeforeTimestampCache.Clear();
      });
    }

    public bool TryGetValue(string traceIdentifier, out ulong startTimestamp)
    {
      return myBeforeTimestampCache.Remove(traceIdentifier, out startTimestamp);
    }
  }
}
