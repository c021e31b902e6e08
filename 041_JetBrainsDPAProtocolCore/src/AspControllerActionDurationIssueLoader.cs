/*
 * Turns stored ASP.NET controller action duration issues back into model issues. LoadIssue gives
 * the base LoadIssue two converters, one for the occurrence payload and one for the issue payload,
 * and Bind passes the scope's controller action duration issues and LoadIssue to the base Bind
 * together with the loaded-issue dictionary.
 */
using System;
using DPA.Core;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Core
{
  public class AspControllerActionDurationIssueLoader : IssueLoader
  {
    public AspControllerActionDurationIssueLoader(IMetadataLoader metadataLoader,
      DpaProtocolProcessingScope dpaProtocolProcessingScope, Lifetime lifetime)
      : base(lifetime, metadataLoader, dpaProtocolProcessingScope)
    {
    }

    /// <summary>
    /// Stored durations are tick counts, because new TimeSpan(long) reads ticks, so a MaxDuration
    /// of 10,000,000 becomes one second. The counts pass through unchanged, and the issue payload
    /// is always the default EmptyIssuePayload.
    /// </summary>
    private Issue LoadIssue(IssueInfo<EmptyDalIssuePayload, DurationDalOccurrencePayload> issueInfo)
      => LoadIssue<EmptyIssuePayload, DurationOccurrencePayload, EmptyDalIssuePayload, DurationDalOccurrencePayload>(
        issueInfo,
        h => new DurationOccurrencePayload(new TimeSpan(h.MaxDuration), new TimeSpan(h.TotalDuration), h.Count,
          h.CountOverThreshold, new TimeSpan(h.ActualThreshold)),
        _ => default(EmptyIssuePayload));

    public override void Bind(IDictionaryEvents<IssueId, Issue> loadedIssues)
    {
      Bind(DpaProtocolProcessingScope.ActualAspControllerActionDurationIssues, LoadIssue, loadedIssues);
    }
  }
}
