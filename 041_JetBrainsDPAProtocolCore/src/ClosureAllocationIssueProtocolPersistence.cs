/*
 * Binds the allocation issue persistence to the scope's ActualClosureAllocationIssues map and
 * inherits all of its conversion.
 */
namespace JetBrains.DPA.Protocol.Core
{
  public class ClosureAllocationIssueProtocolPersistence : AllocationIssueProtocolPersistence
  {
    public ClosureAllocationIssueProtocolPersistence(DpaProtocolProcessingScope root, ProtocolPersistence protocolPersistence) 
      : base(protocolPersistence, root.ActualClosureAllocationIssues)
    {
    }
  }
}
