using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client;

namespace Mono.Debugging.Utils
{
  /// <summary>
  /// How a smart step-into target is named and treated, from its method's metadata.
  /// </summary>
  public static class SmartStepIntoUtil
  {
    /// <summary>The method's metadata name, which the call sites of the source line carry too.</summary>
    public static string GetMethodIdentifierForSmartStepInto(this IMetadataMethod method)
    {
      return method.Name;
    }

    public static CallType ToCallType(this MethodSpecification method)
    {
      if (method.Method.HasCustomAttribute("System.Diagnostics.DebuggerHiddenAttribute"))
        return CallType.DebuggerHidden;
      if (method.Method.HasCustomAttribute("System.Diagnostics.DebuggerStepThroughAttribute"))
        return CallType.StepThrough;
      return CallType.Normal;
    }
  }
}
