/*
 * Forwards usage events raised by the frontend protocol model to the backend solution statistics
 * service. Once the model's Statistics object is non-null, the constructor subscribes four signals
 * for the main-thread lifetime. Cancellation events are translated from protocol enums into core
 * session enums before being reported. Both private converters throw ArgumentOutOfRangeException
 * for any value they do not map.
 */
using System;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Rider.Model;
#pragma warning disable 612

namespace JetBrains.DPA.Ide.Rider.Monitoring
{
  [UsedImplicitly]
  public class RiderFrontendStatisticsSubscription
  {
    public RiderFrontendStatisticsSubscription(DpaModel dpaModel, ISolutionStatistics solutionStatistics, MainThreadLifetime mainThreadLifetime)
    {
      //usage kpi
      dpaModel.Statistics.AdviseNotNull(mainThreadLifetime.Lifetime,statistics =>
      {
        // Both converters run inside this handler, so an unmapped run type or reason throws there
        // and DpaRunCancelled is never called for that event.
        statistics.ReportDpaCancelled.Advise(mainThreadLifetime.Lifetime, dpaCancelledArgs =>solutionStatistics.DpaRunCancelled(ConvertRunType(dpaCancelledArgs.RunType), ConvertDpaCancelReason(dpaCancelledArgs.Reason)));
        statistics.IssuesNotificationShown.Advise(mainThreadLifetime.Lifetime, _ =>solutionStatistics.IssuesNotificationShown());
        statistics.IssuesFromNotificationOpened.Advise(mainThreadLifetime.Lifetime, _ =>solutionStatistics.IssuesFromNotificationOpened());
        statistics.HelpFromNotificationOpened.Advise(mainThreadLifetime.Lifetime, _ =>solutionStatistics.HelpFromNotificationOpened());
      });
    }

    /// <summary>
    /// Maps the two known protocol reasons one-to-one by case: UserHasCancelled to
    /// UserHasCancelled, Broken to Broken.
    /// </summary>
    private static global::DPA.Core.Session.DpaCancelReason ConvertDpaCancelReason(JetBrains.Rider.Model.DpaCancelReason dpaCancelReason)
    {
      switch (dpaCancelReason)
      {
        case JetBrains.Rider.Model.DpaCancelReason.UserHasCancelled:
          return global::DPA.Core.Session.DpaCancelReason.UserHasCancelled;
        case JetBrains.Rider.Model.DpaCancelReason.Broken:
          return global::DPA.Core.Session.DpaCancelReason.Broken;
        default:
          throw new ArgumentOutOfRangeException("Reason");
      }
    }

    /// <summary>
    /// The pairing is by case, not by name: Start becomes ExecutionType.Run and Profiling becomes
    /// ExecutionType.Profiler.
    /// </summary>
    private static ExecutionType ConvertRunType(JetBrains.Rider.Model.RunType runType)
    {
      switch (runType)
      {
        case JetBrains.Rider.Model.RunType.Start:
          return ExecutionType.Run;
        case JetBrains.Rider.Model.RunType.Profiling:
          return ExecutionType.Profiler;
        default:
          throw new ArgumentOutOfRangeException(nameof(runType), runType, null);
      }
    }
  }
}
