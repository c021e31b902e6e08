/*
 * Registers itself with RiderDataRuleProvider in its constructor, so its inherited rules join the
 * shell-level list that both GetDataRules overloads read first.
 */
using JetBrains.ActionManagement;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Lifetimes;
using JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  public class ShellDataRulesProvider : RiderBeControlsDataRuleProvider, IRiderDataRuleProviderPerShell
  {
    public ShellDataRulesProvider(Lifetime lifetime, RiderDataRuleProvider riderDataRuleProvider)
    {
      // Registration lasts for this lifetime.
      riderDataRuleProvider.AddDataRuleProvider(lifetime, this);
    }
  }
}
