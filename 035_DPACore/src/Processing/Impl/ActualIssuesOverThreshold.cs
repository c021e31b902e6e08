/*
 * Keeps a live dictionary of the issues from the enabled-inspections source whose maximum
 * occurrence metric reaches the threshold for their issue type. Each threshold update is logged
 * and then scheduled on the given scheduler. The scheduled work builds a new predicate and stores
 * it in a property, and that property filters the source flow into the dictionary. The processing
 * state is taken from the source.
 */
using System;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Presentation;
using DPA.Core.Util;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing.Impl
{
    [UsedImplicitly]
    public class ActualIssuesOverThreshold: IActualIssuesOverThreshold
    {
        private static readonly ILogger ourLog = Logger.GetLogger<ActualIssuesOverThreshold>();
        private readonly DictionaryEvents<IssueId, Issue> myIssuesOverThreshold;

        public IDictionaryEvents<IssueId, Issue> ActualIssues => myIssuesOverThreshold;

        public IAsyncDataProvider<ProcessingState> State { get; }

        public ActualIssuesOverThreshold(IEnabledInspectionsService issuesSource, IPresentingRelevanceThreshold presentingRelevanceThreshold, 
            [NotNull] ITaskScheduler bindFilterScheduler, Lifetime lifetime)
        {
            myIssuesOverThreshold = new DictionaryEvents<IssueId, Issue>("issuesOverThreshold")
            {
                SuppressItemErrors = true
            };

            // Scheduled predicate work is bound to this async lifetime, which is derived from the
            // constructor lifetime.
            var asyncLifetime = new AsyncLifetime(lifetime, nameof(ActualIssuesOverThreshold));
            var filteringPredicate = new Property<Func<Issue, bool>>( nameof(ActualIssuesOverThreshold) + ".Predicate");

            presentingRelevanceThreshold.Thresholds
                .TraceUpdates(ourLog, "thresholdSettings", lifetime,
                    v => v.AggregateString(", ", (builder, pair) => builder.AppendFormat("{0}: {1}", pair.Key, pair.Value)))
                .Advise(lifetime, updatedThreshold =>
                {
                    bindFilterScheduler.Schedule(asyncLifetime, ct =>
                    {
                        // An issue type with no entry in the thresholds is compared against the
                        // default value returned by GetThreshold.
                        Func<Issue, bool> predicate = i => i.MaxOccurrence.Metric >= updatedThreshold.GetThreshold(i.Type);
                        filteringPredicate.Value = predicate;
                        return predicate;
                    });
                });
            // Bound to the lifetime passed in, so this flow ends with it.
            issuesSource.ActualIssues.FlowIntoFiltered(lifetime, myIssuesOverThreshold, filteringPredicate, ourLog);

            // The state is exactly the source's, so filtering runs done here are not reflected in
            // it.
            State = issuesSource.State;
        }
    }
}
