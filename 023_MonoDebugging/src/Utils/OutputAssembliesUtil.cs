/*
 * Reports whether the provider synchronously returns a non-null, non-empty collection of output
 * assemblies.
 */
using Mono.Debugging.ExternalProviders;

namespace Mono.Debugging.Utils
{
  public static class OutputAssembliesUtil
  {
    public static bool HasOutputProjectAssemblies(this IOutputAssembliesProvider outputAssembliesProvider)
    {
      var assemblies = outputAssembliesProvider.GetOutputAssembliesSync();
      return assemblies != null && assemblies.Count > 0;
    }
  }
}
