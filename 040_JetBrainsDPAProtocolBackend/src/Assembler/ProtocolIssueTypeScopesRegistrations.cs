using DPA.Core.Assembler;
using DPA.Core.Model;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Backend.Assembler
{
  /// <summary>
  /// Registers the protocol persistence for each issue type the backend processing scope handles.
  /// </summary>
  public static class ProtocolIssueTypeScopesRegistrations
  {
    /// <summary>
    /// Each call ties one persistence type to its IssueType for the given lifetime. The set covers
    /// allocation issues (closure, LOH, top SOH), database issues (command count, record count,
    /// connection count, command duration) and ASP.NET durations (controller action, handler, view
    /// component).
    /// </summary>
    public static void RegisterBackendProcessingScopeIssueComponents(this ProcessingScope processingScope,
      Lifetime lifetime)
    {
      processingScope
        .RegisterIssueTypeServices<ClosureAllocationIssueProtocolPersistence>(lifetime,
          IssueType.ClosureAllocationIssue);
      processingScope
        .RegisterIssueTypeServices<LohAllocationIssueProtocolPersistence>(lifetime,
          IssueType.LohAllocationIssue);
      processingScope
        .RegisterIssueTypeServices<TopSohAllocationIssueProtocolPersistence>(lifetime,
          IssueType.TopSohAllocationIssue);
      processingScope
        .RegisterIssueTypeServices<SqlCommandCountIssueProtocolPersistence>(lifetime,
          IssueType.SqlCommandCountIssue);
      processingScope
        .RegisterIssueTypeServices<SqlRecordCountIssueProtocolPersistence>(lifetime,
          IssueType.SqlRecordCountIssue);
      // The connection-count persistence is paired with IssueType.DbConnectionCountIssue, so its
      // name does not follow the Sql prefix of the issue type.
      processingScope
        .RegisterIssueTypeServices<SqlConnectionCountIssueProtocolPersistence>(lifetime,
          IssueType.DbConnectionCountIssue);
      processingScope
        .RegisterIssueTypeServices<SqlCommandDurationIssueProtocolPersistence>(lifetime,
          IssueType.SqlCommandDurationIssue);
      processingScope
        .RegisterIssueTypeServices<AspControllerActionDurationIssueProtocolPersistence>(lifetime,
          IssueType.AspControllerActionDurationIssue);
      processingScope
        .RegisterIssueTypeServices<AspHandlerDurationIssueProtocolPersistence>(lifetime,
          IssueType.AspHandlerDurationIssue);
      processingScope
        .RegisterIssueTypeServices<AspViewComponentDurationIssueProtocolPersistence>(lifetime,
          IssueType.AspViewComponentDurationIssue);
    }
  }
}
