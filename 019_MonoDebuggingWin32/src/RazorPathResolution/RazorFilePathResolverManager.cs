using Debugger.Common.MetadataAndPdb;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32.RazorPathResolution
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class RazorFilePathResolverManager : IRazorFilePathResolverManager
  {
    public CompositeRazorFilePathResolver CompositeResolver { get; } = new CompositeRazorFilePathResolver();

    /// <summary>Asks, while the module lives, for Razor pages next to the module's assembly or in the folders above it (its project).</summary>
    public void CreateAndAddResolver(DebuggerModuleMetadata metadata, Lifetime lifetime)
    {
      if (metadata.AssemblyPath == null || metadata.AssemblyPath.IsEmpty)
        return;
      var resolver = new AssemblyRazorFilePathResolver(metadata.AssemblyPath.Parent);
      CompositeResolver.AddResolver(resolver);
      lifetime.OnTermination(() => CompositeResolver.RemoveResolver(resolver));
    }
  }
}
