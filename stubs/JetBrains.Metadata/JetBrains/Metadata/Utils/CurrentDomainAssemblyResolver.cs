// Stand-in for the platform's app-domain resolver scope: while open, assemblies the domain cannot find are asked of a loader.
using System;
using System.Reflection;

namespace JetBrains.Metadata.Utils
{
  public static class CurrentDomainAssemblyResolver
  {
    public static IDisposable WithKnownAssemblies(IAssemblyLoader loader) => new Scope(loader);

    private sealed class Scope : IDisposable
    {
      private readonly IAssemblyLoader myLoader;

      public Scope(IAssemblyLoader loader)
      {
        myLoader = loader;
        AppDomain.CurrentDomain.AssemblyResolve += OnResolve;
      }

      private Assembly OnResolve(object sender, ResolveEventArgs args) => myLoader.GetAssemblyByName(args.Name);

      public void Dispose() => AppDomain.CurrentDomain.AssemblyResolve -= OnResolve;
    }
  }
}
