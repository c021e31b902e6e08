using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The usage events the frontend reports for DPA: cancelled runs and the issues notification.
  /// </summary>
  public class DpaStatistics : RdReflectionBindableBase
  {
    public DpaStatistics() : base(true)
    {
    }

    public RdSignal<DpaCancelledArgs> ReportDpaCancelled { get; }

    public RdSignal<Unit> IssuesNotificationShown { get; }

    public RdSignal<Unit> IssuesFromNotificationOpened { get; }

    public RdSignal<Unit> HelpFromNotificationOpened { get; }
  }
}
