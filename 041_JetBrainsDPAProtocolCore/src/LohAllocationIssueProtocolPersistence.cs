/*
 * Binds the allocation issue persistence to the scope's ActualLohAllocationIssues map and inherits
 * all conversion.
 */
namespace JetBrains.DPA.Protocol.Core
{
  public class LohAllocationIssueProtocolPersistence : AllocationIssueProtocolPersistence
  {
    public LohAllocationIssueProtocolPersistence(DpaProtocolProcessingScope root, ProtocolPersistence protocolPersistence) 
      : base(protocolPersistence, root.ActualLohAllocationIssues)
    {
    }
  }
}
