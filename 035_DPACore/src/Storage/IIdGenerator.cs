/*
 * Declares thirteen Next methods, one per id type, each returning its own id type.
 */
using DPA.Core.Model.Id;

namespace DPA.Core.Storage
{
  public interface IIdGenerator
  {
    StringId NextStringId();
    
    ModuleId NextModuleId();
    
    MethodId NextMethodId();
    
    DocumentId NextDocumentId();
    
    MethodNamePartsId NextMethodNamePartsId();
    
    SequencePointId NextSequencePointId();

    SessionId NextSessionId();

    StackFrameId NextStackFrameId();

    StackTraceId NextStackTraceId();

    /// <summary>
    /// Suspicions draw their ids from OccurrenceId, not from a separate suspicion id type.
    /// </summary>
    OccurrenceId NextSuspicionId();
    
    IssueId NextIssueId();
    
    ModuleInstanceId NextModuleInstanceId();
    
    MethodInstanceId NextMethodInstanceId();
  }
}
