/*
 * Collects data rules from three sources: providers registered for the shell, providers registered
 * per solution, and the IRiderDataRuleProviderPerSnapshot components of the active snapshot. The
 * two Add methods put providers into lists together with a lifetime. The snapshot source is
 * recomputed from the active snapshot tracker. Both GetDataRules overloads join the sources in the
 * same order and yield each provider's rules in turn.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.DataContext;
using JetBrains.Application.Parts;
using JetBrains.Collections;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Transforms;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Actions.Backend;
using JetBrains.Rider.Model;
using JetBrains.RdBackend.Common.Features.Actions.AsyncActions.DataRules.Providers;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderDataRuleProvider : IRdDataRuleProvider, IRiderBackendActionTimestampDataRuleProvider
  {
    /// <summary>
    /// Holds the per-snapshot providers of whichever snapshot is active. It can hold null when
    /// there is no snapshot.
    /// </summary>
    private readonly IDataSink<IEnumerable<IRdDataRuleProvider>> myCurrentSnapshotProviders;
    private readonly List<IRdDataRuleProvider> myDataRuleProviders = new List<IRdDataRuleProvider>();
    private readonly List<IRiderDataRuleProviderPerSolution> myCurrentSolutionProviders = new List<IRiderDataRuleProviderPerSolution>();

    public RiderDataRuleProvider(Lifetime lifetime, IActiveSnapshotComponentTracker activeSnapshot)
    {
      // The null argument is the fallback value of the transform. GetDataRules turns a null value
      // into an empty sequence.
      myCurrentSnapshotProviders = activeSnapshot.Provider
        .TransformSafe(c => c.GetComponents<IRiderDataRuleProviderPerSnapshot>(), null)
        .ToSink(lifetime);
    }

    public void AddSolutionDataRuleProvider(Lifetime lifetime, IRiderDataRuleProviderPerSolution provider)
    {
      // The provider is added together with its lifetime, not permanently.
      myCurrentSolutionProviders.Add(lifetime, provider);
    }

    public void AddDataRuleProvider(Lifetime lifetime, IRdDataRuleProvider provider)
    {
      myDataRuleProviders.Add(lifetime, provider);
    }

    /// <summary>
    /// This is an iterator, so the lists and the current snapshot value are read when enumeration
    /// starts, not when the method is called.
    /// </summary>
    public IEnumerable<IDataRule> GetDataRules(RdDataConstant constant)
    {
      var providers = myDataRuleProviders
        .Concat(myCurrentSolutionProviders)
        .Concat(myCurrentSnapshotProviders.Value.EmptyIfNull());

      // Rules come out in this order: shell providers, then solution providers, then snapshot
      // providers. Duplicates are not removed.
      foreach (var dataRuleProvider in providers)
      foreach (var dataRule in dataRuleProvider.GetDataRules(constant))
      {
        yield return dataRule;
      }
    }

    public IEnumerable<IDataRule> GetDataRules(ActionTimestampModel timestampModel)
    {
      // In Rider IRiderBackendActionTimestampDataRuleProvider extends IRdDataRuleProvider,
      // so we can select providers by it instead of two collection like in GetDataRules(RdDataConstant)
      var providers = myDataRuleProviders
        .Concat(myCurrentSolutionProviders)
        .Concat(myCurrentSnapshotProviders.Value.EmptyIfNull());

      // The explicit type in this foreach casts every provider. Each registered provider must
      // implement the timestamp interface, or enumeration throws InvalidCastException.
      foreach (IRiderBackendActionTimestampDataRuleProvider provider in providers)
      foreach (var dataRule in provider.GetDataRules(timestampModel))
      {
        yield return dataRule;
      }
    }
  }
}
