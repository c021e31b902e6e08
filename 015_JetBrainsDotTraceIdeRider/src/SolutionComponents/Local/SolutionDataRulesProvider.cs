/*
 * Registers this component with the shell-level RiderDataRuleProvider as the solution's data rule
 * provider, taking its rule behaviour from RiderBeControlsDataRuleProvider.
 */
using JetBrains.DotTrace.Ide.Rider.ShellComponents;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Actions.Backend;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.Actions.AsyncActions.DataRules.Providers;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local
{
  [SolutionComponent]
  public class SolutionDataRulesProvider : RiderBeControlsDataRuleProvider,
    IRiderDataRuleProviderPerSolution, IRdDataRuleProvider, IRiderBackendActionTimestampDataRuleProvider 
  {
    // force this component to load
    public SolutionDataRulesProvider(Lifetime lifetime, RiderDataRuleProvider riderDataRuleProvider, RiderDotTraceActionsSender forceThisComponentToLoad)
    {
      // The registration is tied to the lifetime, so the provider is dropped when the solution
      // closes.
      riderDataRuleProvider.AddSolutionDataRuleProvider(lifetime, this);
    }
  }
}
