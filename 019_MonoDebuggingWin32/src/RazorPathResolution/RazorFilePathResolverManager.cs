using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32.RazorPathResolution
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class RazorFilePathResolverManager : IRazorFilePathResolverManager
  {
    public CompositeRazorFilePathResolver CompositeResolver { get; } = new CompositeRazorFilePathResolver();
  }
}
