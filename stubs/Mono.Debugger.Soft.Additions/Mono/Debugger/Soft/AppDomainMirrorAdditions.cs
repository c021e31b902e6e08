// Addition to the soft debugger client library's AppDomainMirror: the GetAssemblies overload the engine calls.
namespace Mono.Debugger.Soft
{
  public static class AppDomainMirrorAdditions
  {
    /// <summary>
    /// Debian's build asks the runtime each time, so the list is always fresh whatever is asked.
    /// </summary>
    public static AssemblyMirror[] GetAssemblies(this AppDomainMirror domain, bool refresh) => domain.GetAssemblies();
  }
}
