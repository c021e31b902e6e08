// Fills, on .NET Framework only, the default assembly load context that the designer loads assemblies into: the app domain's own.
#if NETFRAMEWORK
using System.Reflection;

namespace System.Runtime.Loader
{
  public class AssemblyLoadContext
  {
    public static AssemblyLoadContext Default { get; } = new AssemblyLoadContext();

    public Assembly LoadFromAssemblyPath(string assemblyPath) => Assembly.LoadFrom(assemblyPath);
  }
}
#endif
