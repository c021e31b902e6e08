// Stand-in for the host metadata reader's resolver that asks several resolvers in turn.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Utils
{
  public class CombiningAssemblyResolver : IAssemblyResolver
  {
    private readonly IAssemblyResolver[] myResolvers;

    public CombiningAssemblyResolver(params IAssemblyResolver[] resolvers) => myResolvers = resolvers;

    public bool ResolveAssembly(AssemblyNameInfo name, out AssemblyLocation? location, IModuleReferenceResolveContext context)
    {
      foreach (var resolver in myResolvers)
        if (resolver.ResolveAssembly(name, out location, context))
          return true;
      location = null;
      return false;
    }
  }
}
