using JetBrains.Annotations;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Client.DisabledToInvokeMethods
{
  /// <summary>The method that a call would run in the debuggee, as the list of methods disabled to invoke names it.</summary>
  public class DisabledToInvokeMethodInfo
  {
    public DisabledToInvokeMethodInfo([NotNull] IMetadataMethodLite method)
    {
      Method = method;
    }

    [NotNull] public IMetadataMethodLite Method { get; }
  }
}
