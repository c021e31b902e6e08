/*
 * Decides which suspicions from the async owner resolver reach subscribers. Each incoming
 * suspicion is counted in session statistics. It is dropped if it has no user frame or if the
 * prefilter rejects it. Suspicions whose metric reaches the per-issue threshold are published
 * immediately. The rest go into a bounded list per issue type and are published only when the
 * resolver reports ready, after which totals are logged and this service's state turns Ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Session.Impl
{
  [UsedImplicitly]
  public class SuspicionFilterService : ISuspicionFilterService
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SuspicionFilterService>();

    private readonly ISession mySession;
    [NotNull] private readonly ISessionStatistics mySessionStatistics;
    [NotNull] private readonly ISuspicionPrefilter mySuspicionPrefilter;
    private readonly IReadOnlyDictionary<IssueType, long> myThresholds;
    /// <summary>
    /// One list per issue type that has a threshold, each constructed with the configured
    /// IssuesCount.
    /// </summary>
    private readonly Dictionary<IssueType, LimitedSuspicionList> myLimitedAllocationSuspicionLists;
    private int mySuspicionsPrefilteredCount;
    private int mySuspicionsUnderThresholdCount;
    private int mySuspicionsOverThresholdCount;
    /// <summary>
    /// Counts only suspicions that have a user frame; those without are seen by statistics but not
    /// here.
    /// </summary>
    private int mySuspicionsTotalCount;

    public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>();

    private readonly ViewableProperty<ProcessingState> myProcessingState = new(DPA.Core.Processing.ProcessingState.Processing);
    public SuspicionFilterService(
      Lifetime lifetime,
      [NotNull] ISession session,
      [NotNull] IAsyncMethodOwnerResolver asyncMethodOwnerResolver,
      [NotNull] IInspectingRelevanceThreshold inspectingRelevanceThreshold,
      [NotNull] ISessionStatistics sessionStatistics,
      [NotNull] ISuspicionPrefilter suspicionPrefilter)
    {
      mySession = session ?? throw new ArgumentNullException(nameof(session));
      mySessionStatistics = sessionStatistics;
      mySuspicionPrefilter = suspicionPrefilter ?? throw new ArgumentNullException(nameof(suspicionPrefilter));
      myThresholds = inspectingRelevanceThreshold.GetThresholds();
      myLimitedAllocationSuspicionLists =
        myThresholds.ToDictionary(a => a.Key, _ => new LimitedSuspicionList(inspectingRelevanceThreshold.IssuesCount));
      asyncMethodOwnerResolver.OnSuspicion.Advise(lifetime, OnIncomingSuspicion);
      // Deferred publishing waits for the resolver to finish, because only then are all
      // under-threshold candidates known.
      asyncMethodOwnerResolver.ProcessingState.WhenReady(lifetime, OnSuspicionsFinished);
    }

    private void OnSuspicionsFinished()
    {
      foreach (var limitedSuspicionList in myLimitedAllocationSuspicionLists.Select(p => p.Value))
      {
        // Counts what the lists hold at the end, which may be fewer than were added to them.
        mySuspicionsUnderThresholdCount += limitedSuspicionList.Suspicions.Count;
        foreach (var suspicion in limitedSuspicionList.Suspicions)
        {
          PublishSuspicion(suspicion);
        }
      }

      ourLogger.Info("SessionId: {0}, {1} received, {2} over threshold, {3} under threshold, prefiltered {4}",
        mySession.Id, mySuspicionsTotalCount, mySuspicionsOverThresholdCount, mySuspicionsUnderThresholdCount,
        mySuspicionsPrefilteredCount);

      // Set after every deferred suspicion is fired, so a consumer that sees Ready has already
      // received all of them.
      myProcessingState.Value = DPA.Core.Processing.ProcessingState.Ready;
    }

    private void OnIncomingSuspicion(Suspicion suspicion)
    {
      mySessionStatistics.SuspicionCreated(suspicion.IssueType);
      if (!suspicion.RuntimeStackTrace.HasUserFrame)
      {
        ourLogger.Trace(
          $"OnIncomingSuspicion no user frames: {suspicion.IssueType} {suspicion.Metric} {suspicion.RuntimeStackTrace.StackFrames.FirstOrDefault()}");
        return;
      }

      mySuspicionsTotalCount++;
      // The comparison is inclusive: with a threshold of 100, a metric of 100 passes. An issue
      // type missing from the thresholds throws KeyNotFoundException.
      var passThreshold = suspicion.Metric >= myThresholds[suspicion.IssueType];
      // The prefilter receives the threshold result, so its decision can differ for over- and
      // under-threshold suspicions; a rejected one is neither published nor kept.
      if (mySuspicionPrefilter.PrefilterSuspicion(suspicion, mySession, passThreshold))
      {
        mySuspicionsPrefilteredCount++;
        mySessionStatistics.SuspicionPrefiltered(suspicion.IssueType);
        return;
      }

      if (passThreshold)
      {
        mySessionStatistics.SuspicionOverThreshold(suspicion.IssueType);
        mySuspicionsOverThresholdCount++;
        PublishSuspicion(suspicion);
      }
      else
      {
        // The list keys match the threshold keys, so this lookup succeeds whenever the threshold
        // lookup did.
        myLimitedAllocationSuspicionLists[suspicion.IssueType].Add(suspicion);
      }
    }

    private void PublishSuspicion(Suspicion suspicion)
    {
      mySessionStatistics.SuspicionPublished(suspicion.IssueType);

      ourLogger.Trace($"PublishSuspicion: {suspicion.IssueType} {suspicion.Metric}");

      OnSuspicion.Fire(suspicion);
    }

    public IReadonlyProperty<ProcessingState> ProcessingState => myProcessingState;
  }
}
