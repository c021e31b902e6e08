/*
 * Base for loaders of allocation issues. It turns a stored allocation issue record into a model
 * issue: each occurrence's total amount becomes an occurrence payload, and the type name's string
 * id is resolved through MetadataLoader.
 */
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Core
{
    public abstract class AllocationIssueLoader : IssueLoader
    {
        protected AllocationIssueLoader(Lifetime lifetime, IMetadataLoader metadataLoader, DpaProtocolProcessingScope dpaProtocolProcessingScope) : base(lifetime, metadataLoader, dpaProtocolProcessingScope)
        {
        }

        protected global::DPA.Core.Model.Issue LoadIssue(IssueInfo<AllocationDalIssuePayload, AllocationDalOccurrencePayload> issueInfo)
        {
            return LoadIssue(issueInfo,
                h => new AllocationOccurrencePayload(h.TotalAmount),
                h => new AllocationIssuePayload(MetadataLoader.LoadString(h.TypeName)));
        }
    }
}
