/*
 * Binds the allocation issue persistence to the scope's ActualTopSohAllocationIssues map and
 * inherits all of its conversion.
 */
namespace JetBrains.DPA.Protocol.Core
{
  public class TopSohAllocationIssueProtocolPersistence : AllocationIssueProtocolPersistence
  {
    public TopSohAllocationIssueProtocolPersistence(DpaProtocolProcessingScope root, ProtocolPersistence protocolPersistence) 
      : base(protocolPersistence, root.ActualTopSohAllocationIssues)
    {
    }
  }
}
