using System.Reflection;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;

namespace Mono.Debugging.Metadata
{
  /// <summary>
  /// Answers no reference by the debuggee's assemblies already read: the loader's resolvers answer with a file location,
  /// which metadata read from memory doesn't have, so a reference is answered only by the folders' resolver.
  /// </summary>
  public class CachedAssembliesResolverByName : IAssemblyResolver
  {
    /// <summary>Nothing is kept: a resolver answers only with a file location, which an access doesn't give.</summary>
    public void AddAssembly(AssemblyName name, IMetadataAccess access)
    {
    }

    public bool ResolveAssembly(AssemblyNameInfo name, out AssemblyLocation location, IModuleReferenceResolveContext context)
    {
      location = null;
      return false;
    }
  }
}
