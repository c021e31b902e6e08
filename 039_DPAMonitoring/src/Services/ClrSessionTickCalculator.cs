/*
 * Converts CLR timer ticks to wall-clock times and durations, and back again. It uses the sync
 * point and timer resolution from the first session-started event.
 */
using System;
using DPA.Core.ControllerScope;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Monitoring.Services
{
  public class ClrSessionTickCalculator
  {
    private DPA.Core.DataCollector.Dal.SessionStarted? mySessionStarted;

    public bool CanConvert => mySessionStarted != null;

    public ClrSessionTickCalculator(
      Lifetime lifetime,
      IControlEvents controlEvents)
    {
      // Only the first SessionStarted value is stored. The conversions need it, so CanConvert
      // should be true before calling them.
      controlEvents.SessionStarted.AdviseOnce<DPA.Core.DataCollector.Dal.SessionStarted>(lifetime, sessionStarted => this.mySessionStarted = sessionStarted);
    }

    /// <summary>
    /// Ticks past SyncTick are divided by TimerResolution to get seconds. For example, a resolution
    /// of 1,000,000 and 2,500,000 ticks past SyncTick gives SyncTime plus 2.5 s.
    /// </summary>
    public DateTime ToDateTime(ulong clrTicks) => this.mySessionStarted.SyncTime + TimeSpan.FromSeconds(
      (double) (clrTicks - this.mySessionStarted.SyncTick) / (double) this.mySessionStarted.TimerResolution);

    public TimeSpan ToTimeSpan(ulong clrTicks) => TimeSpan.FromSeconds(
      (double) clrTicks / (double) this.mySessionStarted.TimerResolution);

    /// <summary>
    /// Inverts ToDateTime.
    /// </summary>
    public ulong ToTicks(DateTime time) => (ulong) ((time - this.mySessionStarted.SyncTime).TotalSeconds * (double) this.mySessionStarted.TimerResolution) + this.mySessionStarted.SyncTick;
  }
}
