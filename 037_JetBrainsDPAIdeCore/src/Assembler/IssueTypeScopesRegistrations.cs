/*
 * Registers a threshold-settings service for each of ten issue types in a solution scope, pairing
 * each type with its own settings class. The extension method hands every pair to
 * CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices together with the scope and the
 * lifetime.
 */
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using JetBrains.Lifetimes;
#nullable disable
namespace JetBrains.DPA.Ide.Core.Assembler
{
  public static class IssueTypeScopesRegistrations
  {
    /// <summary>
    /// The same ten issue types receive loaders in FrontendProcessingIssueTypeScopesRegistrations,
    /// so keep the two lists aligned when adding a type.
    /// </summary>
    public static void RegisterSolutionScopeIssueComponents(this SolutionScope scope, Lifetime lifetime)
    {
      // Pairs are matched only by naming convention. A swapped type argument still compiles, so
      // keep each settings class on the line with its own IssueType.
      CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<ClosureAllocationIssueThresholdSettings>(scope, lifetime, IssueType.AllocationClosure);
      CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<LohAllocationIssueThresholdSettings>(scope, lifetime, IssueType.AllocationLoh);
      CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<TopSohAllocationIssueThresholdSettings>(scope, lifetime, IssueType.AllocationTopSoh);
      CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<SqlCommandCountIssueThresholdSettings>(scope, lifetime, IssueType.SqlCommandCount);
      CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<SqlRecordCountIssueThresholdSettings>(scope, lifetime, IssueType.SqlRecordCount);
      CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<SqlConnectionCountIssueThresholdSettings>(scope, lifetime, IssueType.SqlConnectionCount);
      CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<SqlCommandDurationIssueThresholdSettings>(scope, lifetime, IssueType.SqlCommandDuration);
      CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<AspControllerActionDurationIssueThresholdSettings>(scope, lifetime, IssueType.AspControllerActionDuration);
      CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<AspHandlerDurationIssueThresholdSettings>(scope, lifetime, IssueType.AspHandlerDuration);
      CommonIdeDpaScopeConfigurator.RegisterIssueTypeServices<AspViewComponentDurationIssueThresholdSettings>(scope, lifetime, IssueType.AspViewComponentDuration);
    }
  }
}
