/*
 * Assembly providers that merge the sets of several providers into one.
 * AggregatedAssembliesProvider asks every provider on each call and builds a new set, so an
 * assembly reported twice appears once. CachedAssembliesProvider does that merge once, on the
 * first GetAssemblies call, and returns the same set from then on.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Mono.Debugging.Autofac.AssembliesProviders
{
  public class AggregatedAssembliesProvider : IInjectableAssembliesProvider
  {
    private IInjectableAssembliesProvider[] myProviders;

    public AggregatedAssembliesProvider(IInjectableAssembliesProvider[] providers)
    {
      myProviders = providers;
    }

    public ISet<Assembly> GetAssemblies()
    {
      var assemblies = new HashSet<Assembly>();
      foreach (var provider in myProviders)
        assemblies.UnionWith(provider.GetAssemblies());
      return assemblies;
    }
  }

  public class CachedAssembliesProvider : IInjectableAssembliesProvider
  {
    private readonly Lazy<ISet<Assembly>> myAssembliesLazy;

    public CachedAssembliesProvider(params IInjectableAssembliesProvider[] originProviders)
    {
      // Lazy's default mode runs the merge at most once even under concurrent first calls;
      // providers that change later are not seen again.
      myAssembliesLazy = new Lazy<ISet<Assembly>>(() => new AggregatedAssembliesProvider(originProviders).GetAssemblies());
    }

    public ISet<Assembly> GetAssemblies() => myAssembliesLazy.Value;
  }
}
