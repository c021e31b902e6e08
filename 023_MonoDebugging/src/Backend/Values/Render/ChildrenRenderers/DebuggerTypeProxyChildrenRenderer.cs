using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.Render.ChildrenRenderers
{
  /// <summary>
  /// Shows a value through the proxy type its [DebuggerTypeProxy] names.
  /// </summary>
  public class DebuggerTypeProxyChildrenRenderer<TValue>
  {
    /// <summary>A proxy shows its public members, and is not proxied again.</summary>
    public static IPresentationOptions PatchOptionsForDebuggerTypeProxyPresentation(IPresentationOptions options) =>
      options.WithOverridden(x =>
      {
        x.EvaluateDebuggerTypeProxy = false;
        x.NonPublicMembers = false;
      });
  }
}
