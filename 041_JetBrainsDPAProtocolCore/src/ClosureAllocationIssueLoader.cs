/*
 * Loads closure allocation issues. Bind subscribes to the processing scope's
 * ActualClosureAllocationIssues map and fills the given dictionary with model issues, which the
 * inherited allocation LoadIssue builds from each record.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Core
{
    public class ClosureAllocationIssueLoader : AllocationIssueLoader 
    {
        public ClosureAllocationIssueLoader(IMetadataLoader metadataLoader, DpaProtocolProcessingScope dpaProtocolProcessingScope, Lifetime lifetime) : base(lifetime, metadataLoader, dpaProtocolProcessingScope)
        {
        }

        public override void Bind(IDictionaryEvents<IssueId, global::DPA.Core.Model.Issue> loadedIssues)
        {
            Bind(DpaProtocolProcessingScope.ActualClosureAllocationIssues, LoadIssue, loadedIssues);
        }
    }
}
