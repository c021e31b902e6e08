/*
 * Base for loaders that mirror a protocol issue map into a dictionary of model issues. A
 * subclass's Bind picks the map and a loader function and hands them to the protected Bind, which
 * subscribes for the lifetime given at construction. Each event turns stored issue records into
 * model issues through LoadIssue, which resolves sessions and stack traces via MetadataLoader.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Storage.Dal;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Core
{
    public abstract class IssueLoader : IIssueLoader
    {
        protected readonly IMetadataLoader MetadataLoader;
        private readonly Lifetime myLifetime;
        protected readonly DpaProtocolProcessingScope DpaProtocolProcessingScope;

        /// <summary>
        /// Each subclass chooses which map of the processing scope feeds loadedIssues.
        /// </summary>
        public abstract void Bind(IDictionaryEvents <IssueId, global::DPA.Core.Model.Issue> loadedIssues);

        protected IssueLoader(Lifetime lifetime, IMetadataLoader metadataLoader, DpaProtocolProcessingScope dpaProtocolProcessingScope)
        {
            myLifetime = lifetime;
            DpaProtocolProcessingScope = dpaProtocolProcessingScope;
            MetadataLoader = metadataLoader;
        }

        /// <summary>
        /// Builds a model issue from a stored record; the two functions convert the stored issue
        /// payload and each stored occurrence payload into their model forms.
        /// </summary>
        public global::DPA.Core.Model.Issue LoadIssue<TIssuePayload, TOccurrencePayload, TDalIssuePayload, TDalOccurrencePayload>(
            IssueInfo<TDalIssuePayload, TDalOccurrencePayload> issueInfo,
            Func<TDalOccurrencePayload, TOccurrencePayload> occurrencePayloadLoader,
            Func<TDalIssuePayload, TIssuePayload> issuePayloadLoader)
            where TOccurrencePayload : IOccurrencePayload
            where TDalOccurrencePayload : unmanaged, IDalOccurrencePayload
            where TIssuePayload : IIssuePayload<TIssuePayload>
        {
            var dalIssue = issueInfo.DalIssue;
            var lastDalOccurrence = issueInfo.LastDalOccurrence;
            var maxPayloadDalOccurrence = issueInfo.MaxPayloadDalOccurrence;
            var lastDalOccurrenceOverThreshold = issueInfo.LastDalOccurrenceOverThreshold;

            // The issue payload is always read from AllocationDalIssuePayload. Three occurrences
            // follow: the last, the maximum payload and the last over threshold. Each pairs the id
            // from the stored issue with its converted payload and its base occurrence's session
            // info, and the stack trace is resolved last.
            return new global::DPA.Core.Model.Issue<TIssuePayload, TOccurrencePayload>(issueInfo.IssueId,
                issueInfo.IssueType,
                issuePayloadLoader(issueInfo.AllocationDalIssuePayload),
                new global::DPA.Core.Model.Occurrence<TOccurrencePayload>(dalIssue.LastOccurrenceId,
                    occurrencePayloadLoader(lastDalOccurrence.Payload), 
                    MetadataLoader.LoadSessionInfo(lastDalOccurrence.BaseOccurrence.SessionId)),
                new global::DPA.Core.Model.Occurrence<TOccurrencePayload>(dalIssue.MaxOccurrenceId,
                    occurrencePayloadLoader(maxPayloadDalOccurrence.Payload),
                    MetadataLoader.LoadSessionInfo(maxPayloadDalOccurrence.BaseOccurrence.SessionId)),
                new global::DPA.Core.Model.Occurrence<TOccurrencePayload>(dalIssue.LastOccurrenceOverThresholdId,
                    occurrencePayloadLoader(lastDalOccurrenceOverThreshold.Payload),
                    MetadataLoader.LoadSessionInfo(lastDalOccurrenceOverThreshold.BaseOccurrence.SessionId)), 
    MetadataLoader.LoadStackTrace(dalIssue.StackTraceId));
        }

        protected void Bind<TIssueInfo>(RdMap<IssueId, TIssueInfo> source, Func<TIssueInfo, global::DPA.Core.Model.Issue> loader, IDictionaryEvents<IssueId, global::DPA.Core.Model.Issue> loadedIssues) where TIssueInfo : struct, IIssueInfo
        {
            // The handler runs on each add, update or remove in source until myLifetime ends.
            source.Advise(myLifetime, h =>
            {
                switch (h.Kind)
                {
                    case AddUpdateRemove.Add:
                        loadedIssues.Add(h.NewValue.GetIssueId(), loader(h.NewValue));
                        break;

                    // An update removes the entry for the old value's issue id before adding the
                    // new one, so the dictionary follows a changed id as well as a changed value.
                    case AddUpdateRemove.Update:
                        loadedIssues.Remove(h.OldValue.GetIssueId());
                        loadedIssues.Add(h.NewValue.GetIssueId(), loader(h.NewValue));
                        break;

                    case AddUpdateRemove.Remove:
                        loadedIssues.Remove(h.OldValue.GetIssueId());
                        break;
                }
            });
        }
    }
}
