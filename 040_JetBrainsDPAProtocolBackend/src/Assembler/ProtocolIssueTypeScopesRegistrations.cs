/*
 * Adds an extension method that registers the persistence services of ten issue types on a
 * processing scope, one call per issue type. Each call pairs a protocol persistence type with its
 * IssueType value. A private extension forwards each pair to
 * BackendDpaScopeConfigurator.RegisterIssueTypeServices with the same scope and lifetime.
 */
using DPA.Core.Assembler;
using DPA.Core.Model;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Backend.Assembler
{
  public static class ProtocolIssueTypeScopesRegistrations
  {
    /// <summary>
    /// All ten registrations share the given lifetime, so they end together when that lifetime
    /// ends.
    /// </summary>
    public static void RegisterBackendProcessingScopeIssueComponents(this ProcessingScope processingScope,
      Lifetime lifetime)
    {
      // The closure, large-object-heap and top small-object-heap allocation issue types each
      // receive their own persistence type.
      processingScope
        .RegisterIssueTypeServices<ClosureAllocationIssueProtocolPersistence>(lifetime,
          IssueType.AllocationClosure);
      processingScope
        .RegisterIssueTypeServices<LohAllocationIssueProtocolPersistence>(lifetime,
          IssueType.AllocationLoh);
      processingScope
        .RegisterIssueTypeServices<TopSohAllocationIssueProtocolPersistence>(lifetime,
          IssueType.AllocationTopSoh);
      processingScope
        .RegisterIssueTypeServices<SqlCommandCountIssueProtocolPersistence>(lifetime,
          IssueType.SqlCommandCount);
      processingScope
        .RegisterIssueTypeServices<SqlRecordCountIssueProtocolPersistence>(lifetime,
          IssueType.SqlRecordCount);
      // The connection-count persistence is paired with IssueType.SqlConnectionCount, so its
      // name does not follow the Sql prefix of the issue type.
      processingScope
        .RegisterIssueTypeServices<SqlConnectionCountIssueProtocolPersistence>(lifetime,
          IssueType.SqlConnectionCount);
      processingScope
        .RegisterIssueTypeServices<SqlCommandDurationIssueProtocolPersistence>(lifetime,
          IssueType.SqlCommandDuration);
      processingScope
        .RegisterIssueTypeServices<AspControllerActionDurationIssueProtocolPersistence>(lifetime,
          IssueType.AspControllerActionDuration);
      processingScope
        .RegisterIssueTypeServices<AspHandlerDurationIssueProtocolPersistence>(lifetime,
          IssueType.AspHandlerDuration);
      processingScope
        .RegisterIssueTypeServices<AspViewComponentDurationIssueProtocolPersistence>(lifetime,
          IssueType.AspViewComponentDuration);
    }

    /// <summary>
    /// This private wrapper only reorders arguments so that the calls above can be chained on the
    /// scope. The actual registration logic lives in BackendDpaScopeConfigurator.
    /// </summary>
    private static void RegisterIssueTypeServices<TIssueProtocolPersistence>(this ProcessingScope processingScope, Lifetime lifetime,
      IssueType issueType) =>
      BackendDpaScopeConfigurator.RegisterIssueTypeServices<TIssueProtocolPersistence>(processingScope, lifetime, issueType);
  }
}
