using Mono.Debugging.Client.Breakpoints;

namespace Mono.Debugging.Soft.Breakpoints
{
  /// <summary>
  /// The scope of one binding pass over modules. The soft debugger's runtime answers each lookup of types and methods
  /// itself, so the pass holds nothing of the session's to release at its end.
  /// </summary>
  public class SoftDebuggerModuleResolveContextCookie : IModuleResolveContextCookie
  {
    public SoftDebuggerModuleResolveContextCookie(SoftDebuggerSession session)
    {
    }

    public void Dispose()
    {
    }
  }
}
