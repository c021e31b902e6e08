/*
 * Starts from one root assembly that is already loaded. It returns the marked assemblies that the
 * base class's ProcessRootAssembly reaches by walking references from that root, using the base's
 * default force-load value of true.
 */
using System.Collections.Generic;
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Autofac.AssembliesProviders
{
    public class MarkedAssembliesProvider : MarkedAssembliesProviderBase
    {
        private readonly Assembly myRootAssembly;

        public MarkedAssembliesProvider([NotNull] Assembly rootAssembly, ILogger logger) : base(logger)
        {
            myRootAssembly = rootAssembly;
        }

        public override ISet<Assembly> GetAssemblies()
        {
            return Logger.DoCalculation(
                operationName: "MarkedAssembliesProvider",
                description: $"Collecting marked debugger assemblies",
                calculation: () => ProcessRootAssembly(myRootAssembly));
        }
    }
}
