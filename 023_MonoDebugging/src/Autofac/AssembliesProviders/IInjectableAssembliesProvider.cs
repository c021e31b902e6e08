/*
 * Supplies a set of assemblies; the providers here merge several such sets.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Mono.Debugging.Autofac.AssembliesProviders;

public interface IInjectableAssembliesProvider
{
    ISet<Assembly> GetAssemblies();
}
