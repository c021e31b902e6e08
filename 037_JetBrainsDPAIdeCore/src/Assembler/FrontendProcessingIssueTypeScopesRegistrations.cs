/*
 * Registers one IIssueLoader per issue type inside a processing scope. Ten allocation, SQL and ASP
 * issue types each get their own loader class in that type's scope builder. The public extension
 * method calls the private generic helper once for each pair, and every loader becomes a singleton
 * tied to the given lifetime.
 */
using DPA.Core.Assembler;
using DPA.Core.Model;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using BeatyBit.Armature;
using JetBrains.Common.ArmatureExtension;
#nullable disable
namespace JetBrains.DPA.Ide.Core.Assembler
{
  public static class FrontendProcessingIssueTypeScopesRegistrations
  {
    public static void RegisterFrontendProcessingScopeIssueComponents(
      this ProcessingScope processingScope,
      Lifetime lifetime)
    {
      // Each issue type's scope gets its own IIssueLoader registration. For example, resolving
      // IIssueLoader inside the SqlCommandCount scope yields a SqlCommandCountIssueLoader.
      FrontendProcessingIssueTypeScopesRegistrations.RegisterIssueTypeServices<ClosureAllocationIssueLoader>(processingScope, lifetime, IssueType.AllocationClosure);
      FrontendProcessingIssueTypeScopesRegistrations.RegisterIssueTypeServices<LohAllocationIssueLoader>(processingScope, lifetime, IssueType.AllocationLoh);
      FrontendProcessingIssueTypeScopesRegistrations.RegisterIssueTypeServices<TopSohAllocationIssueLoader>(processingScope, lifetime, IssueType.AllocationTopSoh);
      FrontendProcessingIssueTypeScopesRegistrations.RegisterIssueTypeServices<SqlCommandCountIssueLoader>(processingScope, lifetime, IssueType.SqlCommandCount);
      FrontendProcessingIssueTypeScopesRegistrations.RegisterIssueTypeServices<SqlRecordCountIssueLoader>(processingScope, lifetime, IssueType.SqlRecordCount);
      FrontendProcessingIssueTypeScopesRegistrations.RegisterIssueTypeServices<SqlConnectionCountIssueLoader>(processingScope, lifetime, IssueType.SqlConnectionCount);
      FrontendProcessingIssueTypeScopesRegistrations.RegisterIssueTypeServices<SqlCommandDurationIssueLoader>(processingScope, lifetime, IssueType.SqlCommandDuration);
      FrontendProcessingIssueTypeScopesRegistrations.RegisterIssueTypeServices<AspControllerActionDurationIssueLoader>(processingScope, lifetime, IssueType.AspControllerActionDuration);
      FrontendProcessingIssueTypeScopesRegistrations.RegisterIssueTypeServices<AspHandlerDurationIssueLoader>(processingScope, lifetime, IssueType.AspHandlerDuration);
      FrontendProcessingIssueTypeScopesRegistrations.RegisterIssueTypeServices<AspViewComponentDurationIssueLoader>(processingScope, lifetime, IssueType.AspViewComponentDuration);
    }

    /// <summary>
    /// TIssueLoader has no generic constraint, so the compiler does not check that it implements
    /// IIssueLoader.
    /// </summary>
    private static void RegisterIssueTypeServices<TIssueLoader>(
      ProcessingScope scope,
      Lifetime lifetime,
      IssueType issueType)
    {
      // GetIssueTypeScopeBuilder selects the builder for this issue type, so the same interface
      // maps to a different loader in each type's scope, with one instance per scope for the
      // lifetime.
      scope.GetIssueTypeScopeBuilder(issueType).Builder.Treat<IIssueLoader>((object) null).AsCreated<TIssueLoader>((object) null).AsSingleton(lifetime);
    }
  }
}
