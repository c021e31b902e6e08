using System;
using System.Collections.Concurrent;
using System.Reflection;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;

namespace Mono.Debugging.Metadata
{
  /// <summary>
  /// The debuggee's assemblies whose metadata was already read, by simple name. The loader's resolvers answer with a
  /// file location, which metadata read from memory doesn't have: a reference is answered only by the folders' resolver.
  /// </summary>
  public class CachedAssembliesResolverByName : IAssemblyResolver
  {
    private readonly ConcurrentDictionary<string, IMetadataAccess> myAssemblies = new(StringComparer.OrdinalIgnoreCase);

    public void AddAssembly(AssemblyName name, IMetadataAccess access) => myAssemblies[name.Name] = access;

    public bool ResolveAssembly(AssemblyNameInfo name, out AssemblyLocation location, IModuleReferenceResolveContext context)
    {
      location = null;
      return false;
    }
  }
}
