/*
 * Computes its assembly set once, in the constructor. The set holds the root assembly plus every
 * directly referenced assembly whose name passes the filter, each loaded with Assembly.Load.
 * GetAssemblies returns that same set on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Util;

namespace Mono.Debugging.Autofac.AssembliesProviders
{
    public class ReferencedAssembliesProvider : IInjectableAssembliesProvider
    {
        private readonly ISet<Assembly> myAssemblies;

        public ISet<Assembly> GetAssemblies()
        {
            return myAssemblies;
        }

        public ReferencedAssembliesProvider(Assembly rootAssembly, string assemblyNamePrefix)
            : this(rootAssembly, name => name.Name.StartsWith(assemblyNamePrefix))
        {
        }

        public ReferencedAssembliesProvider(Assembly rootAssembly, Func<AssemblyName, bool> filter)
        {
            var assemblyNames = rootAssembly.GetReferencedAssemblies().Where(filter);
            myAssemblies = assemblyNames.Select(Assembly.Load).Concat(rootAssembly).ToHashSet();
        }
    }
}
