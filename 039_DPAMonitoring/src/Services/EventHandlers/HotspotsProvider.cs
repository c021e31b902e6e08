/*
 * Feeds session events into a PayloadCalculator and exposes its ranked hotspots: the constructor
 * subscribes the calculator's handlers to session start, sorted sampling and main-thread events
 * for the lifetime, and GetHotSpots forwards to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using JetBrains.Lifetimes;

namespace DPA.Monitoring.Services.EventHandlers
{
  public class HotspotsProvider : IHotspotsProvider
  {
    private readonly PayloadCalculator myCalculator;

    public HotspotsProvider(Lifetime lifetime, DPA.Core.DataSessionScope.IDataSession dataSession, DPA.Core.DataSessionScope.CallstackStatistics statistics)
    {
      // Built without the main-thread flag, so only waiting samples count.
      myCalculator = new PayloadCalculator(dataSession.CallTree, statistics);

      dataSession.ClrEvents.SessionStarted.Advise(lifetime, myCalculator.SessionStarted);
      dataSession.ClrEvents.OnSortedSampling.Advise(lifetime, myCalculator.Sampling);
      dataSession.ClrEvents.OnMainThread.Advise(lifetime, myCalculator.MainThread);
    }

    public IReadOnlyCollection<Tuple<int, HotspotsPayload>> GetHotSpots(int count, TimeSpan threshold)
    {
      return myCalculator.GetHotSpots(count, threshold);
    }
  }
}
